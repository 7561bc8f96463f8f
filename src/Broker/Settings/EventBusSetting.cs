/*
 * Options read by EventWorker and RabbitMQProducer. QueueName names the durable queue that
 * EventWorker declares and consumes.
 */
namespace SharedKernel.Broker.Settings
{
    public class EventBusSetting
    {
        public string User { get; set; }
        public string Pass { get; set; }
        public string Host { get; set; }
        public string Exchange { get; set; }
        public string QueueName { get; set; }

    }
}
