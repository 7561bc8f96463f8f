/*
 * Adds a Bearer security scheme to Swagger generation, read from the Authorization header, plus a
 * global requirement for it. The Swagger UI then offers an authorize box and sends the token with
 * every documented operation.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;

namespace SharedKernel.Api;

public static class ConfigSwaggerAuthentication
{
    public static void AddSwaggerAuthentication(this IServiceCollection services)
    {
        if (services == null) throw new ArgumentNullException(nameof(services));

        services.AddSwaggerGen(option =>
        {
            option.AddSecurityDefinition("Bearer", new OpenApiSecurityScheme
            {
                In = ParameterLocation.Header,
                Description = "Input the JWT like: Bearer {your token}",
                Name = "Authorization",
                Type = SecuritySchemeType.ApiKey,
                BearerFormat = "JWT",
                Scheme = "Bearer"
            });
            // The reference Id must equal the name passed to AddSecurityDefinition. The empty
            // array means no scopes are required.
            option.AddSecurityRequirement(new OpenApiSecurityRequirement
            {
                {
                    new OpenApiSecurityScheme
                    {
                        Reference = new OpenApiReference
                        {
                            Type = ReferenceType.SecurityScheme,
                            Id = "Bearer"
                        }
                    },
                    Array.Empty<string>()
                }
            });
        });
    }
}
