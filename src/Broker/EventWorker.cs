/*
 * A hosted service that consumes one durable queue and dispatches each message to a handler chosen
 * by routing key. The constructor connects, declares the direct exchange and the queue, and binds
 * one routing key per entry in EventServices.Events. ExecuteAsync registers a consumer and returns
 * at once, leaving delivery to the client's callbacks. Each delivery resolves its handler from a
 * new DI scope and passes the body to it as text. Dispose closes the channel and then the
 * connection.
 */
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using SharedKernel.Common.Extenstions;
using System.Text.Json;
using SharedKernel.Broker.Settings;
using Microsoft.Extensions.Options;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Hosting;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using SharedKernel.Broker.Services;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Broker.Models;
using RabbitMQ.Client.Exceptions;

namespace SharedKernel.Broker
{
    public class EventWorker : BackgroundService
    {
        private readonly IServiceProvider _provider;
        private static ConnectionFactory _factory = null!;
        private static IConnection _connection = null!;

        private static DefaultBasicConsumer _consumer = null!;

        private IModel _channel;
        private readonly EventBusSetting _eventBusSetting;
        private readonly ILogger<EventWorker> _logger;
        public EventWorker(IServiceProvider provider, IOptions<EventBusSetting> eventBusSetting, ILogger<EventWorker> logger)

        {
            _provider = provider;
            _eventBusSetting = eventBusSetting.Value;
            // The connection is opened in the constructor, so an unreachable broker or bad
            // credentials make the worker fail to construct rather than fail later in
            // ExecuteAsync.
            InitRabbitMQ();
            _logger = logger;
        }

        private string GetQueueName()
        {
            return _eventBusSetting.QueueName;
        }

        void InitRabbitMQ()
        {
            _factory = new ConnectionFactory()
            {
                HostName = _eventBusSetting.Host,
                UserName = _eventBusSetting.User,
                Password = _eventBusSetting.Pass
            };

            _connection = _factory.CreateConnection();
            _channel = _connection.CreateModel();

            string QueueName = GetQueueName();
            // Every event shares one durable queue and one exchange; only the bindings differ per
            // event. The queue is declared even with no events, so BasicConsume finds it.
            _channel.ExchangeDeclare(exchange: _eventBusSetting.Exchange, type: ExchangeType.Direct);

            _channel.QueueDeclare(queue: QueueName, durable: true, exclusive: false, autoDelete: false, arguments: null);

            // Only events listed at this moment are bound. An entry added to EventServices.Events
            // later gets no binding from this worker.
            foreach (var e in EventServices.Events)
            {
                _channel.QueueBind(queue: QueueName, exchange: _eventBusSetting.Exchange, routingKey: e.GetRoutingKey());
            }

            _connection.ConnectionShutdown += RabbitMQ_ConnectionShutdown;

        }

        void OnConsumerConsumerCancelled(object? sender, ConsumerEventArgs e) { }
        void OnConsumerUnregistered(object? sender, ConsumerEventArgs e) { }
        void OnConsumerRegistered(object? sender, ConsumerEventArgs e) { }
        void OnConsumerShutdown(object? sender, ShutdownEventArgs e) { }
        void RabbitMQ_ConnectionShutdown(object? sender, ShutdownEventArgs e) { }

        protected override Task ExecuteAsync(CancellationToken stoppingToken)
        {
            stoppingToken.ThrowIfCancellationRequested();
            _consumer = new DefaultBasicConsumer(_channel);

            var consumer = new EventingBasicConsumer(_channel);
            consumer.Received += (model, eventArgs) =>
            {
                var message = Encoding.UTF8.GetString(eventArgs.Body.ToArray());
                // The first entry whose routing key equals the delivery's key wins. A delivery
                // with no match is dropped, and because consumption uses automatic
                // acknowledgement, it is already gone from the queue.
                var e = EventServices.Events.Where(a => a.GetRoutingKey() == eventArgs.RoutingKey).FirstOrDefault();
                if (e == null)
                {
                    return;
                }

                // Reflection picks the first public method named ExecuteAsync. That method must
                // take one string and return a Task, because it is invoked with the message text
                // as its only argument and its result is cast to Task.
                MethodInfo methodExecuteAsync = e.Handler.GetMethods().Where(a => a.Name == "ExecuteAsync").FirstOrDefault();
                if (methodExecuteAsync == null)
                {
                    return;
                }
                object handlerInstance;
                // The scope, and the scoped and disposable services resolved for the handler, are
                // disposed once the handler has finished.
                using var scope = _provider.CreateScope();
                try
                {
                    // A failure to resolve the handler is logged and then rethrown out of the
                    // Received callback.
                    handlerInstance = scope.ServiceProvider.GetService(e.Handler);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.ToString());
                    throw;
                }
                // GetService returns null for a type that was never registered, and the message is
                // then dropped.
                if (handlerInstance == null)
                {
                    return;
                }
                // The handler's Task is waited for, so messages are handled one at a time and a
                // failure is logged.
                try
                {
                    ((Task)methodExecuteAsync.Invoke(handlerInstance, new[] { message })).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.ToString());
                }
            };

            consumer.Shutdown += OnConsumerShutdown;
            consumer.Registered += OnConsumerRegistered;
            consumer.Unregistered += OnConsumerUnregistered;
            consumer.ConsumerCancelled += OnConsumerConsumerCancelled;
            string QueueName = GetQueueName();
            // The second argument turns on automatic acknowledgement, so the broker treats each
            // message as handled once it is delivered, and a handler failure does not lead to
            // redelivery.
            _channel.BasicConsume(QueueName, true, consumer);

            return Task.CompletedTask;
        }

        public override void Dispose()
        {
            _channel.Close();
            _connection.Close();
            base.Dispose();
        }
    }

    
}
