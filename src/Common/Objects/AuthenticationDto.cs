namespace SharedKernel.Common.Objects
{
    /// <summary>
    /// Bound from the Authentication section; tokens are signed with the UTF-8 bytes of SecretKey.
    /// </summary>
    public class AuthenticationDto
    {
        public string Issuer { get; set; }
        public string Audience { get; set; }
        public string SecretKey { get; set; }
    }
}
