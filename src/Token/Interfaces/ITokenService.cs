/*
 * Declares a contract for issuing tokens for a user id, validating tokens and reading user ids
 * from them.
 */
using SharedKernel.Common.Objects;

namespace SharedKernel.Token.Interfaces;

public interface ITokenService
{
    Result<string> Validate(string token);
    string Generate(string userId);
    Result<string> GetTokenUserId();
    /// <summary>
    /// Unlike Validate, this takes the secret as an explicit argument.
    /// </summary>
    Output<string> ProcessValidate(string token, string secret);
    Output<string> GetUserIdIfAuthorize();
    Output<string> GetUserIdIfAuthorize(string token);
}
