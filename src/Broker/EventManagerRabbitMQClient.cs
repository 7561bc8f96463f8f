/*
 * Publishes messages to a direct exchange named in BrokerSetting, over a connection and channel
 * that the constructor opens. Objects are serialized to UTF-8 JSON and strings are sent as UTF-8
 * bytes. Each publish goes to the configured exchange, with a routing key that is either given or
 * taken from the object's runtime type name. RabbitMQManagerProducer builds one instance per
 * message and closes it afterwards, so construction must succeed before any Send.
 */
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using System.Text.Json;
using SharedKernel.Broker.Settings;
using Microsoft.Extensions.Options;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using SharedKernel.Broker.Services;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Broker.Models;

namespace SharedKernel.Broker
{
    /// <summary>
    /// Each instance opens its own connection and channel, and Close closes that connection.
    /// </summary>
    public class EventManagerRabbitMQClient
    {
        private ConnectionFactory _factory = null!;
        private IConnection _connection = null!;
        private IModel _model = null!;
        private BrokerSetting _brokerSetting = null!;

        public EventManagerRabbitMQClient(BrokerSetting brokerSetting)
        {
            _brokerSetting = brokerSetting;
            CreateConnection();
        }

        void CreateConnection()
        {
            _factory = new ConnectionFactory()
            {
                HostName = _brokerSetting.Host,
                UserName = _brokerSetting.User,
                Password = _brokerSetting.Pass
            };

            _connection = _factory.CreateConnection();
            _model = _connection.CreateModel();
            // Declaring the exchange here means it exists before the first publish. If an exchange
            // with this name already exists with a type other than direct, the broker rejects the
            // declaration.
            _model.ExchangeDeclare(exchange: _brokerSetting.Exchange, type: ExchangeType.Direct);
        }

        public void Send(object tmodel)
        {
            var message = JsonSerializer.SerializeToUtf8Bytes(tmodel);
            // The routing key is the runtime type's short name with its case kept, so an
            // OrderPlaced instance routes as "OrderPlaced". A null model serializes, but then
            // throws at GetType.
            _model.BasicPublish(exchange: _brokerSetting.Exchange, routingKey: tmodel.GetType().Name,
                mandatory: false, basicProperties: null, body: message);
        }

        public void Send(string routingKey, object tmodel)
        {            
            var message = JsonSerializer.SerializeToUtf8Bytes(tmodel);
            _model.BasicPublish(exchange: _brokerSetting.Exchange, routingKey: routingKey,
                mandatory: false, basicProperties: null, body: message);
        }

        public void SendString(string routingKey, string message)
        {
            var body = new ReadOnlyMemory<byte>(Encoding.UTF8.GetBytes(message));
            _model.BasicPublish(exchange: _brokerSetting.Exchange, routingKey: routingKey, mandatory: false, basicProperties: null, body: body);
        }

        public void Close()
        {
            _connection.Close();
        }


    }
}
