/*
 * Publishes to the direct exchange named in EventBusSetting, the same way
 * EventManagerRabbitMQClient does for BrokerSetting. The constructor connects and declares the
 * exchange. Send serializes an object to UTF-8 JSON, and SendString encodes text as UTF-8.
 * RabbitMQProducer closes each instance after a single publish.
 */
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using System.Text.Json;
using SharedKernel.Broker.Settings;
using Microsoft.Extensions.Options;
using System.Text;

namespace SharedKernel.Broker
{
    /// <summary>
    /// Each instance opens its own connection and channel, so calls running at the same time do
    /// not close each other's connection.
    /// </summary>
    public class RabbitMQClient
    {
        private ConnectionFactory _factory = null!;
        private IConnection _connection = null!;
        private IModel _model = null!;
        private EventBusSetting _eventBusSetting = null!;

        public RabbitMQClient(EventBusSetting eventBusSetting)
        {            
            _eventBusSetting = eventBusSetting;
            CreateConnection();
        }        

        void CreateConnection()
        {
            _factory = new ConnectionFactory()
            {
                HostName = _eventBusSetting.Host,
                UserName = _eventBusSetting.User,
                Password = _eventBusSetting.Pass
            };

            _connection = _factory.CreateConnection();
            _model = _connection.CreateModel();
            _model.ExchangeDeclare(exchange: _eventBusSetting.Exchange, type: ExchangeType.Direct);
        }

        public void Send(object tmodel)
        {
            var message = JsonSerializer.SerializeToUtf8Bytes(tmodel);
            // With mandatory set to false, the broker drops a message that matches no queue
            // binding without telling the sender. Null properties leave the message without a
            // content type or a persistent delivery mode.
            _model.BasicPublish(exchange: _eventBusSetting.Exchange, routingKey: tmodel.GetType().Name,
                mandatory: false, basicProperties: null, body: message);            
        }

        public void Send(string routingKey, object tmodel)        
        {            
            var message = JsonSerializer.SerializeToUtf8Bytes(tmodel);
            _model.BasicPublish(exchange: _eventBusSetting.Exchange, routingKey: routingKey,
                mandatory: false, basicProperties: null, body: message);
        }

        public void SendString (string routingKey, string message)
        {
            var body = new ReadOnlyMemory<byte>(Encoding.UTF8.GetBytes(message));
            _model.BasicPublish(exchange: _eventBusSetting.Exchange, routingKey: routingKey, mandatory: false, basicProperties: null, body: body);
        }

        public void Close()
        {
            // Closing the connection also closes the channel opened on it, so the instance cannot
            // publish afterwards.
            _connection.Close();
        }
            

    }
}
