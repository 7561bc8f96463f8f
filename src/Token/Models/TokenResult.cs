namespace SharedKernel.Token.Models
{
    /// <summary>
    /// Answer of ITokenManagerService's token requests.
    /// </summary>
    public class TokenResult
    {
    }
}
