/*
 * Returns the client request details as a ClientRequestDto.
 */
using Microsoft.AspNetCore.Http;
using SharedKernel.Common.Enums;

namespace SharedKernel.Request
{
    public interface IClientRequestService
    {
        ClientRequestDto Get();

    }
}
