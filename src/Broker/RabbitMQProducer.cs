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
            RabbitMQClient client = new RabbitMQClient(_eventBusSetting);                
            client.Send(message);
            client.Close();
                
        }

        public void Publish<T>(string routingKey, T message)
        {
            RabbitMQClient client = new RabbitMQClient(_eventBusSetting);
            client.Send(routingKey, message);
            client.Close();
        }

        public void PublishString(string routingKey, string message)
        {
            RabbitMQClient client = new RabbitMQClient(_eventBusSetting);
            client.SendString(routingKey, message);
            client.Close();
        }
    }
}
