using System.Text.Json;

namespace SharedKernel.Common.Extenstions
{
    public static class JsonExtensions
    {
        /// <summary>
        /// Serializes the runtime type camelCase, or with the property names as they are when
        /// pascalCase is set.
        /// </summary>
        public static string Serilize(this object model, bool pascalCase = false)
        {
            return JsonSerializer.Serialize(model, new JsonSerializerOptions
            {
                PropertyNamingPolicy = pascalCase ? null : JsonNamingPolicy.CamelCase
            });
        }

        /// <summary>
        /// Property names are matched case-insensitively, so either casing is read.
        /// </summary>
        public static T Deserialize<T>(this string json)
        {
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}
