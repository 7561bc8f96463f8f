/*
 * Declares the event manager contract for storing, looking up, acknowledging, retrying and
 * counting integrated events.
 */
using SharedKernel.Broker.BackgroudServices;
using SharedKernel.Broker.Services;
using SharedKernel.Data.Models;

namespace SharedKernel.Broker.Interfaces
{
    /// <summary>
    /// this interface implements some event manager feature
    /// </summary>
    public interface IEventManagerService
    {
        /// <summary>
        /// T must derive from IntegratedEventBase.
        /// </summary>
        Task AddAsync<T>(T TModel) where T : IntegratedEventBase;
        /// <summary>
        /// Returns a nullable IntegratedEvent, so callers must handle the case where nothing
        /// matches the routing key and message.
        /// </summary>
        Task<IntegratedEvent?> Get(string routingKey, string message);
        Task SendAcknowledgeAsync(IntegratedEvent integratedEvent, string acknowledgeRoutingKey);
        Task ReceivedAsync(IntegratedEvent integratedEvent);
        Task RetryAsync();
        Task AcknowledgeRecievedAsync(string id);
        Task StatisticsAsync();
        Task<bool> ProcessBeforeAsync(IntegratedEvent integratedEvent);
    }
}
