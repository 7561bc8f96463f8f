using Asp.Versioning;
using Microsoft.Extensions.DependencyInjection;
using SharedKernel.Api.Swagger;

namespace SharedKernel.Api;

public static class ConfigSwaggerVersion
{
    public static void SwaggerConfiguration(this IServiceCollection serviceCollection)
    {
        // Per-version documents depend on IApiVersionDescriptionProvider, which AddApiExplorer
        // below registers.
        serviceCollection.ConfigureOptions<ConfigureSwaggerOptions>();
        serviceCollection.AddApiVersioning(options =>
        {
            // reporting api versions will return the headers
            // "api-supported-versions" and "api-deprecated-versions"
            options.DefaultApiVersion = new ApiVersion(1, 0);
            options.ReportApiVersions = true;
            // Requests that carry no version are treated as 1.0.
            options.AssumeDefaultVersionWhenUnspecified = true;
        }).AddApiExplorer(setup =>
        {
            // add the versioned api explorer, which also adds IApiVersionDescriptionProvider service
            // note: the specified format code will format the version as "'v'major[.minor][-status]"
            setup.GroupNameFormat = "'v'VVV";

            // note: this option is only necessary when versioning by url segment. the SubstitutionFormat
            // can also be used to control the format of the API version in route templates
            setup.SubstituteApiVersionInUrl = true;
        });
    }
}
