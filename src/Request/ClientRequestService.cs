using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using SharedKernel.Common.Enums;

namespace SharedKernel.Request
{
    /// <summary>
    /// Reads the client data of the current request. ClientVersion, PublisherType and ClientType
    /// come from request headers of those names; an absent or unknown value gives null or the
    /// enum's default.
    /// </summary>
    public class ClientRequestService : IClientRequestService
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public ClientRequestService(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public ClientRequestDto Get()
        {
            var httpContext = _httpContextAccessor.HttpContext;
            var request = httpContext.Request;

            return new ClientRequestDto
            {
                IpAddress = httpContext.Connection.RemoteIpAddress,
                UserAgent = request.Headers.UserAgent.ToString(),
                UrlReferrer = request.Headers.Referer.ToString(),
                ApiVersion = httpContext.Features.Get<IApiVersioningFeature>()?.RequestedApiVersion?.ToString() ?? "",
                Host = request.Host.ToString(),
                Scheme = request.Scheme,
                ClientVersion = request.Headers["ClientVersion"].ToString(),
                PublisherType = Enum.TryParse(request.Headers["PublisherType"], out PublisherType publisherType) ? publisherType : null,
                ClientType = Enum.TryParse(request.Headers["ClientType"], out ClientType clientType) ? clientType : default
            };
        }
    }
}
