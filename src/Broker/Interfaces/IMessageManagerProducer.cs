/*
 * Declares publishing of typed messages, with or without a routing key, and of raw strings.
 */
namespace SharedKernel.Broker.Interfaces
{
    public interface IMessageManagerProducer
    {
        void Publish<T>(T message);
        void Publish<T>(string routingKey, T message);
        void PublishString(string routingKey, string message);
    }
}
