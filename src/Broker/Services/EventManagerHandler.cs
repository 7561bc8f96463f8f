using Microsoft.Extensions.Logging;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Broker.Models;
using SharedKernel.Common.Extenstions;
using System.Text.Json;

namespace SharedKernel.Broker.Services
{
    public class EventManagerHandler : IHandler
    {
        /// <summary>
        /// Deserializes the acknowledgement but does not use the result.
        /// </summary>
        public async Task ExecuteAsync(string message)
        {
            var response = message.Deserialize<EventAcknowledgeDto>();
        }
    }
}
