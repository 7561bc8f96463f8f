/*
 * Hosts a small ASP.NET Core application on TestServer with the library's common services, JWT
 * authentication and Swagger setup. Over HTTP it checks how the two controller bases turn Output
 * and Result values into responses: status codes, the servertime header, name casing, model
 * validation and authorization. ApiHost builds the application once per test class as an xUnit
 * class fixture, and the tests share its HttpClient. RequiredIfMultiTests checks the
 * RequiredIfMulti attribute without a host, through Validator and through the client attribute
 * writer.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.DataAnnotations;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Logging;
using SharedKernel.Api;
using SharedKernel.Api.Swagger;
using SharedKernel.Attributes;
using SharedKernel.Common;
using SharedKernel.Common.DependencyInjection;
using SharedKernel.Common.Objects;
using SharedKernel.Token.Interfaces;
using SharedKernel.Token.Services;

namespace SharedKernel.Tests;

/// <summary>
/// The required property lets an empty JSON body fail validation and shows the name casing in
/// responses.
/// </summary>
public class Sample
{
    [Required]
    public string SampleName { get; set; }
}

[ApiVersion("1.0")]
public class OutputsController(ITokenService tokenService) : ApiControllerBase
{
    /// <summary>
    /// The status comes from the query string. The cast passes ProcessOutput a plain object rather
    /// than a typed Output.
    /// </summary>
    [HttpGet("status")]
    public JsonOutputApi WithStatus([FromQuery] OutputStatus status) => ProcessOutput((object)new Output { Status = status });

    [HttpGet("sample")]
    public JsonOutputApi Camel() => ProcessOutput(Output.Ok(new Sample { SampleName = "camel" }));

    /// <summary>
    /// PascalCase on this action only; its siblings answer in camelCase.
    /// </summary>
    [PascalCase]
    [HttpGet("pascal")]
    public JsonOutputApi Pascal() => ProcessOutput(Output.Ok(new Sample { SampleName = "pascal" }));

    [HttpPost("validate")]
    public JsonOutputApi Validate(Sample sample) => ProcessOutput(Output.Ok(sample));

    /// <summary>
    /// Needs a valid bearer token; both actions answer with the user id carried by the token.
    /// </summary>
    [Authorize]
    [HttpGet("me")]
    public JsonOutputApi Me() => ProcessOutput(tokenService.GetUserIdIfAuthorize());

    [Authorize]
    [HttpGet("me-result")]
    public JsonResultApi MeResult() => tokenService.GetTokenUserId().ProcessResult(false);
}

/// <summary>
/// Applied to the class, so it covers every action here.
/// </summary>
[ApiVersion("1.0")]
[PascalCase]
public class ResultsController : RalnotiaApiControllerBase
{
    [HttpGet("good")]
    public JsonResultApi Good() => ProcessResult(Result.Ok(new Sample { SampleName = "good" }));

    [HttpGet("bad")]
    public JsonResultApi Bad() => ProcessResult((object)Result.Fail("bad"));
}

/// <summary>
/// A caller's ASP.NET Core service on TestServer, joined to the library as a host would.
/// </summary>
public sealed class ApiHost : IAsyncLifetime
{
    public WebApplication App { get; private set; }
    public HttpClient Client { get; private set; }

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { EnvironmentName = "Production" });
        builder.WebHost.UseTestServer();
        builder.Logging.ClearProviders();
        // Tokens issued by TokenService in these tests are expected to pass this host's
        // authentication, and both use these settings.
        builder.Configuration["Authentication:Issuer"] = "shared-kernel-tests";
        builder.Configuration["Authentication:Audience"] = "shared-kernel-tests";
        builder.Configuration["Authentication:SecretKey"] = TestHost.SecretKey;
        // With the automatic invalid-model response suppressed, a 400 for a bad model can only
        // come from ValidateModelStateAttribute, which the validate test relies on.
        builder.Services.AddControllers().AddApplicationPart(typeof(OutputsController).Assembly)
            .ConfigureApiBehaviorOptions(options => options.SuppressModelStateInvalidFilter = true);
        builder.Services.InjectRalnotiaSharedKernelCommonServices();
        builder.Services.AddScoped<ITokenService, TokenService>();
        builder.Services.AddScoped<ValidateModelStateAttribute>();
        builder.Services.AddJwtAuthentication(builder.Configuration);
        builder.Services.SwaggerConfiguration();
        builder.Services.AddSwaggerAuthentication();
        // EnumSchemaFilter is what the Swagger test expects to list enum members by name.
        builder.Services.AddSwaggerGen(options => options.SchemaFilter<EnumSchemaFilter>());
        App = builder.Build();
        App.UseSwagger();
        // Authentication runs before authorization so [Authorize] sees the user set from the
        // bearer token.
        App.UseAuthentication();
        App.UseAuthorization();
        App.MapControllers();
        await App.StartAsync();
        // The client sends requests in memory to the TestServer, with no network port.
        Client = App.GetTestClient();
    }

    public async Task DisposeAsync() => await App.DisposeAsync();
}

public class ApiTests(ApiHost host) : IClassFixture<ApiHost>
{
    private readonly HttpClient _client = host.Client;

    [Fact]
    public async Task OutputStatusMapsToTheHttpStatusWithTheServerTimeHeader()
    {
        var expected = new Dictionary<OutputStatus, HttpStatusCode>
        {
            [OutputStatus.Ok] = HttpStatusCode.OK,
            [OutputStatus.BadRequest] = HttpStatusCode.BadRequest,
            [OutputStatus.Unauthorized] = HttpStatusCode.Unauthorized,
            [OutputStatus.NotFound] = HttpStatusCode.NotFound,
            [OutputStatus.Exception] = HttpStatusCode.InternalServerError,
        };
        foreach (var (status, code) in expected)
        {
            var response = await _client.GetAsync("api/v1/outputs/status?status=" + status);
            Assert.Equal(code, response.StatusCode);
            // The header has no zero padding, so 9:05:03 reads "9:5:3". Parsing with that pattern
            // and comparing with Asia/Tehran time to within two minutes checks both the format and
            // the zone.
            var serverTime = DateTime.ParseExact(response.Headers.GetValues("servertime").Single(), "yyyy-MM-ddTH:m:s", CultureInfo.InvariantCulture);
            var tehranNow = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("Asia/Tehran"));
            Assert.True(Math.Abs((tehranNow - serverTime).TotalMinutes) < 2);
        }
    }

    [Fact]
    public async Task OutputsAreCamelCaseUnlessPascalCaseIsAsked()
    {
        // Exact text: Ok is written as the number 4, and a null message is still written.
        Assert.Equal("{\"data\":{\"sampleName\":\"camel\"},\"status\":4,\"message\":null}",
            await _client.GetStringAsync("api/v1/outputs/sample"));
        Assert.Equal("{\"Data\":{\"SampleName\":\"pascal\"},\"Status\":4,\"Message\":null}",
            await _client.GetStringAsync("api/v1/outputs/pascal"));
    }

    [Fact]
    public async Task ResultsMapSuccessTo200AndFailureTo400()
    {
        var good = await _client.GetAsync("api/v1/results/good");
        var bad = await _client.GetAsync("api/v1/results/bad");

        Assert.Equal(HttpStatusCode.OK, good.StatusCode);
        // Result is written as Data, Message and Success, in PascalCase from the class attribute.
        Assert.Equal("{\"Data\":{\"SampleName\":\"good\"},\"Message\":null,\"Success\":true}", await good.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
        Assert.True(bad.Headers.Contains("servertime"));
    }

    [Fact]
    public async Task ProcessHelpersAreNoActionsOnTheBaseRoute()
    {
        // A GET on each controller's base route with a JSON body. The 404 shows the public process
        // helpers are not routed as actions.
        foreach (var route in new[] { "api/v1/outputs", "api/v1/results" })
        {
            var request = new HttpRequestMessage(HttpMethod.Get, route) { Content = new StringContent("{\"echo\":1}", System.Text.Encoding.UTF8, "application/json") };
            Assert.Equal(HttpStatusCode.NotFound, (await _client.SendAsync(request)).StatusCode);
        }
    }

    [Fact]
    public async Task InvalidModelIsAnswered400ByValidateModelState()
    {
        // An empty object lacks SampleName, so the answer is 400 and names that field.
        var response = await _client.PostAsync("api/v1/outputs/validate", new StringContent("{}", System.Text.Encoding.UTF8, "application/json"));

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains("SampleName", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task AuthorizeActionsNeedATokenFromTokenService()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, (await _client.GetAsync("api/v1/outputs/me")).StatusCode);

        // The token comes from the host's own TokenService, so it uses the configured key.
        var token = host.App.Services.CreateScope().ServiceProvider.GetRequiredService<ITokenService>().Generate("user-7");
        _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        var me = await _client.GetStringAsync("api/v1/outputs/me");
        var meResult = await _client.GetStringAsync("api/v1/outputs/me-result");

        Assert.Contains("\"data\":\"user-7\"", me);
        Assert.Contains("\"data\":\"user-7\"", meResult);
    }

    [Fact]
    public void TokensThatDoNotValidateAreRefused()
    {
        var tokenService = host.App.Services.CreateScope().ServiceProvider.GetRequiredService<ITokenService>();
        var token = tokenService.Generate("user-8");

        // Validation with another key must fail with the invalid-token message. An added character
        // makes Validate fail, while the untouched token still yields its user id.
        var otherSecret = tokenService.ProcessValidate(token, "another-secret-key-of-32-bytes-or-more");
        Assert.Equal((OutputStatus.Unauthorized, ErrorMessages.IDENTITY_INVALID_TOKEN), (otherSecret.Status, otherSecret.Message));
        Assert.False(tokenService.Validate(token + "x").Success);
        Assert.Equal("user-8", tokenService.GetUserIdIfAuthorize(token).Data);
    }

    [Fact]
    public async Task SwaggerDocumentHasTheVersionTheBearerSchemeAndEnumNames()
    {
        var document = await _client.GetStringAsync("swagger/v1/swagger.json");

        Assert.Contains("\"/api/v1/Outputs/status\"", document);
        Assert.Contains("\"Bearer\"", document);
        // The exact indentation follows the served document; enum values appear as names, with
        // NotFound first.
        Assert.Contains("\"enum\": [\n          \"NotFound\",", document);
    }
}

public class RequiredIfMultiTests
{
    /// <summary>
    /// Title is required only when Kind is movie or serie.
    /// </summary>
    public class Form
    {
        public string Kind { get; set; }

        [RequiredIfMulti(nameof(Kind), "movie", "serie")]
        public string Title { get; set; }
    }

    public class BrokenForm
    {
        /// <summary>
        /// Points at a property that doesn't exist, to see which error comes back.
        /// </summary>
        [RequiredIfMulti("Missing", "x")]
        public string Title { get; set; }
    }

    private static List<ValidationResult> Validate(object model)
    {
        var results = new List<ValidationResult>();
        // With validateAllProperties true, Validator runs every property attribute; with false it
        // checks only Required.
        Validator.TryValidateObject(model, new ValidationContext(model), results, true);
        return results;
    }

    [Fact]
    public void RequiredOnlyWhenTheSiblingHasAListedValue()
    {
        // An empty string counts as missing. A Kind outside the list, or no Kind at all, never
        // requires Title.
        Assert.Single(Validate(new Form { Kind = "serie", Title = "" }));
        Assert.Empty(Validate(new Form { Kind = "serie", Title = "t" }));
        Assert.Empty(Validate(new Form { Kind = "music" }));
        Assert.Empty(Validate(new Form()));
        Assert.Equal("Unknown property", Assert.Single(Validate(new BrokenForm())).ErrorMessage);
    }

    [Fact]
    public void AddValidationWritesTheClientAttributes()
    {
        var provider = new EmptyModelMetadataProvider();
        var attributes = new Dictionary<string, string>();
        var context = new ClientModelValidationContext(new ActionContext { HttpContext = new DefaultHttpContext() },
            provider.GetMetadataForProperty(typeof(Form), nameof(Form.Title)), provider, attributes);

        // Writes the unobtrusive attributes: the other property's name and its allowed values as a
        // JSON array.
        new RequiredIfMultiAttribute(nameof(Form.Kind), "movie", "serie").AddValidation(context);

        Assert.Equal("true", attributes["data-val"]);
        Assert.Equal("Kind", attributes["data-val-requiredIfMulti-otherPropertyName"]);
        Assert.Equal("[\"movie\",\"serie\"]", attributes["data-val-requiredIfMulti-otherPropertyValue"]);
        Assert.True(attributes.ContainsKey("data-val-requiredIfMulti"));

        // Another client validator on the same field has written data-val already.
        var shared = new Dictionary<string, string>();
        var sharedContext = new ClientModelValidationContext(context.ActionContext, context.ModelMetadata, provider, shared);
        // The Required adapter writes data-val first, so RequiredIfMulti must still add its own
        // keys when that key is already present.
        new RequiredAttributeAdapter(new RequiredAttribute(), null).AddValidation(sharedContext);
        new RequiredIfMultiAttribute(nameof(Form.Kind), "movie").AddValidation(sharedContext);
        Assert.Equal("Kind", shared["data-val-requiredIfMulti-otherPropertyName"]);
    }
}
