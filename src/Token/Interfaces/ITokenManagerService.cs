/*
 * Declares token operations: logout, refresh and access token issuance, refresh-token validation,
 * and user-id lookup either without arguments or from a supplied token.
 */
using SharedKernel.Common.Objects;
using SharedKernel.Token.Models;

namespace SharedKernel.Token.Interfaces
{
    public interface ITokenManagerService
    {
        Task<Output> Logout();
        Task<Output<TokenResult>> RequestRefreshToken(RequestRefreshToken requestRefreshToken);
        Output<string> GetUserIdIfAuthorize();

        Output<string> GetUserIdIfAuthorize(string token);

        string GetUserId();
        Task<TokenResult> RequestAccessToken(string userId);
        Output<string> ValidateRefreshToken(string token);
    }
}
