/*
 * Handles acknowledgement messages, which EventManagerServices.AddSender lists under each sender
 * event's lowercased name plus "-ack". It deserializes the text to EventAcknowledgeDto and passes
 * the result of GetId to IEventManagerService.
 */
using Microsoft.Extensions.Logging;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Broker.Models;
using SharedKernel.Common.Extenstions;
using System.Text.Json;

namespace SharedKernel.Broker.Services
{
    public class EventManagerHandler : IHandler
    {
        private readonly IEventManagerService _eventManagerService;

        public EventManagerHandler(IEventManagerService eventManagerService)
        {
            _eventManagerService = eventManagerService;
        }

        /// <summary>
        /// Records AcknowledgeReceived on the stored event the acknowledgement names.
        /// </summary>
        public async Task ExecuteAsync(string message)
        {
            var response = message.Deserialize<EventAcknowledgeDto>();
            await _eventManagerService.AcknowledgeRecievedAsync(response.GetId());
        }
    }
}
