/*
 * Plain carrier that ClientRequestService.Get fills from the current HTTP context; all values are
 * taken as the request sent them.
 */
using System.Net;
using SharedKernel.Common.Enums;

namespace SharedKernel.Request
{
    /// <summary>
    /// What the current request tells of its client.
    /// </summary>
    public class ClientRequestDto
    {
        public IPAddress IpAddress { get; set; }
        public string UserAgent { get; set; }
        public string ApiVersion { get; set; }
        public string ClientVersion { get; set; }
        /// <summary>
        /// Nullable, unlike ClientType, so a missing or unparseable header shows as null, not as
        /// the enum's first value.
        /// </summary>
        public PublisherType? PublisherType { get; set; }
        public ClientType ClientType { get; set; }
        public string Host { get; set; }
        public string Scheme { get; set; }
        public string UrlReferrer { get; set; }
    }
}
