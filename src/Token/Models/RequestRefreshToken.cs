namespace SharedKernel.Token.Models
{
    /// <summary>
    /// Input of ITokenManagerService.RequestRefreshToken.
    /// </summary>
    public class RequestRefreshToken
    {
    }
}
