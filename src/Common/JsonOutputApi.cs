/*
 * Turns service outcomes into JsonResult answers whose HTTP status follows the outcome. Both
 * result types share SerializerOptions and StatusCodeOf, so they differ only in their type. The
 * extension methods just construct them.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using SharedKernel.Common.Objects;

namespace SharedKernel.Common
{
    /// <summary>
    /// JSON answer of ApiControllerBase: camelCase unless PascalCase is asked for, with the HTTP
    /// status taken from the Output it carries.
    /// </summary>
    public class JsonOutputApi : JsonResult
    {
        /// <summary>
        /// StatusCode is set after the base constructor, from the runtime type of the value, and is
        /// written to the response when the result executes.
        /// </summary>
        public JsonOutputApi(object value, bool hasPascal) : base(value, JsonApiExtensions.SerializerOptions(hasPascal))
        {
            StatusCode = JsonApiExtensions.StatusCodeOf(value);
        }
    }

    /// <summary>
    /// JSON answer of RalnotiaApiControllerBase; a Result gives 200 on success and 400 otherwise.
    /// </summary>
    public class JsonResultApi : JsonResult
    {
        public JsonResultApi(object value, bool hasPascal) : base(value, JsonApiExtensions.SerializerOptions(hasPascal))
        {
            StatusCode = JsonApiExtensions.StatusCodeOf(value);
        }
    }

    public static class JsonApiExtensions
    {
        public static JsonOutputApi ProcessOutput(this object data, bool hasPascal)
        {
            return new JsonOutputApi(data, hasPascal);
        }

        public static JsonOutputApi ProcessOutput<T>(this Output<T> output, HttpResponse response, bool hasPascal)
        {
            return new JsonOutputApi(output, hasPascal);
        }

        public static JsonResultApi ProcessResult(this object data, bool hasPascal)
        {
            return new JsonResultApi(data, hasPascal);
        }

        public static JsonResultApi ProcessResult<T>(this Result<T> result, HttpResponse response, bool hasPascal)
        {
            return new JsonResultApi(result, hasPascal);
        }

        internal static JsonSerializerOptions SerializerOptions(bool hasPascal)
        {
            // A null policy keeps names as declared, so "Status" stays "Status"; CamelCase gives
            // "status".
            return new JsonSerializerOptions { PropertyNamingPolicy = hasPascal ? null : JsonNamingPolicy.CamelCase };
        }

        internal static int StatusCodeOf(object value)
        {
            // An Output, including Output<T>, maps by Status; for example, Unauthorized gives 401.
            // A Status value not listed gives 500. A Result maps by Success. Anything else,
            // including null, gives 200.
            return value switch
            {
                Output output => output.Status switch
                {
                    OutputStatus.Ok => StatusCodes.Status200OK,
                    OutputStatus.BadRequest => StatusCodes.Status400BadRequest,
                    OutputStatus.Unauthorized => StatusCodes.Status401Unauthorized,
                    OutputStatus.NotFound => StatusCodes.Status404NotFound,
                    _ => StatusCodes.Status500InternalServerError
                },
                Result result => result.Success ? StatusCodes.Status200OK : StatusCodes.Status400BadRequest,
                _ => StatusCodes.Status200OK
            };
        }
    }
}
