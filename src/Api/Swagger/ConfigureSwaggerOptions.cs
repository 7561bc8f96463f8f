using System.Reflection;
using Asp.Versioning.ApiExplorer;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace SharedKernel.Api.Swagger;

/// <summary>
/// Builds one Swagger document per discovered API version. It is resolved from DI, so versioning
/// has already scanned the controllers.
/// </summary>
public class ConfigureSwaggerOptions : IConfigureNamedOptions<SwaggerGenOptions>
{
    /// <summary>
    /// Provider provided by API Versioning
    /// </summary>
    private readonly IApiVersionDescriptionProvider _provider;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="provider"></param>
    public ConfigureSwaggerOptions(IApiVersionDescriptionProvider provider)
    {
        _provider = provider;
    }

    /// <summary>
    /// Invoked to configure a <see cref="SwaggerGenOptions"/> instance.
    /// </summary>
    /// <param name="options">The options instance to configure.</param>
    public void Configure(SwaggerGenOptions options)
    {
        // add a swagger document for each discovered API version
        foreach (var description in _provider.ApiVersionDescriptions)
        {
            // Document names are the group names, e.g. "v1", so Swagger UI endpoints must use the
            // same names.
            options.SwaggerDoc(description.GroupName, CreateVersionInfo(description));
        }
    }

    /// <summary>
    /// Invoked to configure a named Microsoft.Extensions.Options.Options instance.
    /// </summary>
    /// <param name="name">The name of the options instance.</param>
    /// <param name="options">The options instance to configure.</param>
    public void Configure(string name, SwaggerGenOptions options)
    {
        // Named instances get the same setup, and the name is ignored.
        Configure(options);
    }

    private OpenApiInfo CreateVersionInfo(ApiVersionDescription desc)
    {
        var info = new OpenApiInfo
        {
            Title = Assembly.GetEntryAssembly().GetName().Name,
            Version = desc.ApiVersion.ToString()
        };
        if (desc.IsDeprecated)
        {
            // Description starts null, so the appended text begins with a space.
            info.Description += " This API version has been deprecated. Please use one of the new APIs available from the explorer.";
        }
        return info;
    }
}
