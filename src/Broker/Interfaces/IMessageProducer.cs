/*
 * Declares typed and raw-string publishing, optionally by routing key.
 */
namespace SharedKernel.Broker.Interfaces
{
    public interface IMessageProducer
    {
        void Publish<T>(T message);
        void Publish<T>(string routingKey, T message);
        void PublishString(string routingKey, string message);
    }
}
