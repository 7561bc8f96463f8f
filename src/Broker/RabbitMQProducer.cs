/*
 * Implements IMessageProducer on top of RabbitMQClient, using the EventBusSetting options for
 * host, credentials and exchange. Each method uses its client for a single call and closes it in a
 * finally block, whether or not the publish throws.
 */
using Microsoft.Extensions.Options;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Broker.Settings;

namespace SharedKernel.Broker
{
    public class RabbitMQProducer : IMessageProducer
    {
        private readonly EventBusSetting _eventBusSetting;

        public RabbitMQProducer(IOptions<EventBusSetting> eventBusSetting)
        {
            _eventBusSetting = eventBusSetting.Value;
        }

        /// <summary>
        /// Opens and closes a connection for every publish.
        /// </summary>
        public void Publish<T>(T message)        
        {
            // Creating the client connects and declares the exchange before the try, so a
            // connection failure propagates without any Close call.
            RabbitMQClient client = new RabbitMQClient(_eventBusSetting);                
            try
            {
                client.Send(message);
            }
            finally
            {
                client.Close();
            }
                
        }

        /// <summary>
        /// The caller's routing key is used as given, and the body is the message serialized to
        /// JSON by its runtime type.
        /// </summary>
        public void Publish<T>(string routingKey, T message)
        {
            RabbitMQClient client = new RabbitMQClient(_eventBusSetting);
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
            RabbitMQClient client = new RabbitMQClient(_eventBusSetting);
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
