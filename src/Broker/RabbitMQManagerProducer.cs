/*
 * Implements IMessageManagerProducer on top of EventManagerRabbitMQClient and the BrokerSetting
 * options. All three methods follow one pattern: connect, publish once, and close in a finally
 * block, so the connection is released even when serialization or publishing throws.
 */
using Microsoft.Extensions.Options;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Broker.Settings;

namespace SharedKernel.Broker
{
    public class RabbitMQManagerProducer : IMessageManagerProducer
    {
        private readonly BrokerSetting _brokerSetting;

        public RabbitMQManagerProducer(IOptions<BrokerSetting> brokerSetting)
        {
            _brokerSetting = brokerSetting.Value;
        }

        /// <summary>
        /// Opens and closes a broker connection for every message.
        /// </summary>
        public void Publish<T>(T message)
        {
            // The client is built outside the try, so if connecting fails there is nothing to
            // close and the exception reaches the caller.
            EventManagerRabbitMQClient client = new EventManagerRabbitMQClient(_brokerSetting);                
            try
            {
                // The generic message goes through Send(object), so its routing key is the runtime
                // type name, not the name of T.
                client.Send(message);
            }
            finally
            {
                client.Close();
            }
                
        }

        public void Publish<T>(string routingKey, T message)
        {
            EventManagerRabbitMQClient client = new EventManagerRabbitMQClient(_brokerSetting);
            try
            {
                client.Send(routingKey, message);
            }
            finally
            {
                client.Close();
            }
        }

        public void PublishString(string routingKey, string message)
        {
            EventManagerRabbitMQClient client = new EventManagerRabbitMQClient(_brokerSetting);
            try
            {
                client.SendString(routingKey, message);
            }
            finally
            {
                client.Close();
            }
        }
    }
}
