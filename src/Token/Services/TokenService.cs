/*
 * Issues and reads JWTs whose only custom claim carries the user id. Generate signs with the
 * configured secret. Every read goes through ReadUserId, which returns null on any failure. The
 * callers turn null into a failed Result or an Unauthorized Output carrying the same error
 * message. The parameterless variants take the token from the current request's Authorization
 * header.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using SharedKernel.Common;
using SharedKernel.Common.Objects;
using SharedKernel.Token.Interfaces;

namespace SharedKernel.Token.Services;

/// <summary>
/// HS256 tokens with the Authentication section that AddJwtAuthentication validates with. The
/// user id travels in one claim.
/// </summary>
public class TokenService : ITokenService
{
    private const string UserIdClaim = "UserId";
    private readonly AuthenticationDto _authenticationDto;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public TokenService(IConfiguration configuration, IHttpContextAccessor httpContextAccessor)
    {
        // The section is read once, when the instance is created.
        _authenticationDto = configuration.GetSection("Authentication").Get<AuthenticationDto>();
        _httpContextAccessor = httpContextAccessor;
    }

    public string Generate(string userId)
    {
        var descriptor = new SecurityTokenDescriptor
        {
            Issuer = _authenticationDto.Issuer,
            Audience = _authenticationDto.Audience,
            Subject = new ClaimsIdentity(new[] { new Claim(UserIdClaim, userId) }),
            Expires = DateTime.UtcNow.AddSeconds(TimeConstants.Day),
            SigningCredentials = new SigningCredentials(SigningKey(_authenticationDto.SecretKey), SecurityAlgorithms.HmacSha256)
        };
        var handler = new JwtSecurityTokenHandler();
        return handler.WriteToken(handler.CreateToken(descriptor));
    }

    public Result<string> Validate(string token)
    {
        var userId = ReadUserId(token, _authenticationDto.SecretKey);
        // The Result form is for code that checks Success; ProcessValidate gives the Output form
        // that maps to 401.
        return userId == null ? Result.Fail<string>(ErrorMessages.IDENTITY_INVALID_TOKEN) : Result.Ok(userId);
    }

    /// <summary>
    /// The secret can differ from the configured one, but issuer and audience are still checked
    /// against configuration.
    /// </summary>
    public Output<string> ProcessValidate(string token, string secret)
    {
        var userId = ReadUserId(token, secret);
        return userId == null ? Output.Unauthorized<string>(ErrorMessages.IDENTITY_INVALID_TOKEN) : Output.Ok(userId);
    }

    public Output<string> GetUserIdIfAuthorize(string token)
    {
        return ProcessValidate(token, _authenticationDto.SecretKey);
    }

    public Output<string> GetUserIdIfAuthorize()
    {
        return GetUserIdIfAuthorize(GetBearerToken());
    }

    public Result<string> GetTokenUserId()
    {
        return Validate(GetBearerToken());
    }

    private string GetBearerToken()
    {
        var authorization = _httpContextAccessor.HttpContext?.Request.Headers.Authorization.ToString() ?? "";
        // "Bearer abc" and "bearer abc" both give "abc". A header without the prefix is returned
        // whole, so a bare token is also accepted. A missing header gives "", which ReadUserId
        // turns into null.
        return authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? authorization.Substring(7).Trim() : authorization;
    }

    /// <summary>
    /// The user id of a token that is signed with secret and matches the issuer, the audience and
    /// its lifetime; null for any other.
    /// </summary>
    private string? ReadUserId(string token, string secret)
    {
        // Returning early avoids an exception from the handler on an empty token.
        if (string.IsNullOrEmpty(token))
            return null;

        // Lifetime validation is on by default in TokenValidationParameters, so expired tokens are
        // rejected here too.
        var parameters = new TokenValidationParameters
        {
            ValidateIssuer = true,
            ValidateAudience = true,
            ValidateIssuerSigningKey = true,
            ValidIssuer = _authenticationDto.Issuer,
            ValidAudience = _authenticationDto.Audience,
            IssuerSigningKey = SigningKey(secret)
        };
        try
        {
            // With mapping off, claim names are read as written, so "UserId" is found under that
            // exact name.
            var handler = new JwtSecurityTokenHandler { MapInboundClaims = false };
            return handler.ValidateToken(token, parameters, out _).FindFirst(UserIdClaim)?.Value;
        }
        catch (Exception)
        {
            // A bad signature, expiry, a wrong issuer or audience, or a malformed token all come
            // back as null.
            return null;
        }
    }

    private static SymmetricSecurityKey SigningKey(string secret)
    {
        // Signing and validation derive the key the same way, so a token only validates with the
        // exact same secret string.
        return new SymmetricSecurityKey(Encoding.UTF8.GetBytes(secret));
    }
}
