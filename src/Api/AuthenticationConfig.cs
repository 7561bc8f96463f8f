/*
 * Registers JWT bearer authentication from the Authentication configuration section, with Bearer
 * as the default scheme for both authenticating and challenging. Tokens must carry the configured
 * issuer and audience and must be signed with a symmetric key built from the section's SecretKey.
 */
using System.Text;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using SharedKernel.Common.Objects;

namespace SharedKernel.Api;

public static class AuthenticationConfig
{
    public static void AddJwtAuthentication(this IServiceCollection services, IConfiguration configuration)
    {
        // If the section is absent, Get returns null, and reading Issuer below throws when the
        // bearer options are built.
        var authenticationDto = configuration.GetSection("Authentication").Get<AuthenticationDto>();

        services.AddAuthentication(options =>
        {
            options.DefaultAuthenticateScheme = "Bearer";
            options.DefaultChallengeScheme = "Bearer";
        }).AddJwtBearer(options =>
        {
            options.RequireHttpsMetadata = false;
            options.SaveToken = true;
            options.TokenValidationParameters = new TokenValidationParameters()
            {
                ValidateIssuer = true,
                ValidateAudience = true,
                ValidateIssuerSigningKey = true,
                ValidIssuer = authenticationDto.Issuer,
                ValidAudience = authenticationDto.Audience,
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(authenticationDto.SecretKey)),
            };
        });
    }
}
