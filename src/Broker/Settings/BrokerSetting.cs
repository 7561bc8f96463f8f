/*
 * Options bound through IOptions in RabbitMQManagerProducer. Host, User, Pass and Exchange set up
 * each EventManagerRabbitMQClient connection and its exchange.
 */
namespace SharedKernel.Broker.Settings
{
    public class BrokerSetting
    {
        public string User { get; set; }
        public string Pass { get; set; }
        public string Host { get; set; }
        public string Exchange { get; set; }
        public string Queue { get; set; }

        public int SendRetryIntervalMinutes { get; set; }
        public int SendRetryCount { get; set; }

        public int StatisticsIntervalMinutes { get; set; }
        public string StatisticsWebhookUrl { get; set; }
    }
}
