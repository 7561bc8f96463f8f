/*
 * Holds one RabbitMQ connection and channel for the worker's lifetime. They are opened in the
 * constructor and closed in Dispose. The exchange, queue and bindings are declared when the worker
 * is constructed, so entries added to EventManagerServices later are never bound. After
 * ExecuteAsync returns, deliveries keep arriving on the channel, and each runs in its own DI
 * scope.
 */
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using SharedKernel.Common.Extenstions;
using SharedKernel.Broker.Settings;
using Microsoft.Extensions.Options;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Hosting;
using SharedKernel.Broker.Services;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Broker.Models;

namespace SharedKernel.Broker
{
    /// <summary>
    /// A hosted consumer for the entries registered in EventManagerServices. Each entry is bound
    /// as "Queue-RoutingKey" on BrokerSetting's queue. A consumer entry's message is recorded,
    /// de-duplicated, handled once and acknowledged; an acknowledgement entry's message goes to
    /// EventManagerHandler alone.
    /// </summary>
    public class EventManagerWorker : BackgroundService
    {
        private readonly IServiceProvider _provider;
        private IConnection _connection;
        private IModel _channel;
        private readonly BrokerSetting _brokerSetting;
        private readonly ILogger<EventManagerWorker> _logger;

        public EventManagerWorker(IServiceProvider provider, IOptions<BrokerSetting> brokerSetting, ILogger<EventManagerWorker> logger)
        {
            _provider = provider;
            _brokerSetting = brokerSetting.Value;
            _logger = logger;
            InitRabbitMQ();
        }

        /// <summary>
        /// Queue "q" and an entry with RoutingKey "k" give "q-k". The same string is used both to
        /// bind and to match deliveries back to their entry.
        /// </summary>
        private string GetRoutingKey(EventManagerInitilizer e)
        {
            return _brokerSetting.Queue + "-" + e.RoutingKey;
        }

        void InitRabbitMQ()
        {
            // DispatchConsumersAsync must be true for the AsyncEventingBasicConsumer used in
            // ExecuteAsync.
            var factory = new ConnectionFactory()
            {
                HostName = _brokerSetting.Host,
                UserName = _brokerSetting.User,
                Password = _brokerSetting.Pass,
                DispatchConsumersAsync = true
            };

            // Connecting here means an unreachable broker throws while the hosted service is being
            // constructed.
            _connection = factory.CreateConnection();
            _channel = _connection.CreateModel();

            _channel.ExchangeDeclare(exchange: _brokerSetting.Exchange, type: ExchangeType.Direct);
            _channel.QueueDeclare(queue: _brokerSetting.Queue, durable: true, exclusive: false, autoDelete: false, arguments: null);

            foreach (var e in EventManagerServices.Events)
            {
                _channel.QueueBind(queue: _brokerSetting.Queue, exchange: _brokerSetting.Exchange, routingKey: GetRoutingKey(e));
            }
        }

        protected override Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Cancellation is checked only once here; later stops take effect when Dispose closes
            // the channel.
            stoppingToken.ThrowIfCancellationRequested();

            var consumer = new AsyncEventingBasicConsumer(_channel);
            consumer.Received += async (model, eventArgs) =>
            {
                var message = Encoding.UTF8.GetString(eventArgs.Body.ToArray());
                // Each delivery scans all entries. If two entries build the same key, the first
                // one wins.
                var e = EventManagerServices.Events.Where(a => GetRoutingKey(a) == eventArgs.RoutingKey).FirstOrDefault();
                if (e == null)
                {
                    // With autoAck on, a message that matches no entry is simply discarded.
                    return;
                }

                try
                {
                    // A scope per message gives each delivery its own scoped services, such as the
                    // DbContext behind IEventManagerService.
                    await using var scope = _provider.CreateAsyncScope();
                    await ProcessAsync(scope.ServiceProvider, e, eventArgs.RoutingKey, message);
                }
                catch (Exception ex)
                {
                    // Errors are logged and not rethrown, so the consumer keeps receiving.
                    _logger.LogError(ex.ToString());
                }
            };

            // Uses autoAck true like EventWorker; an event that is not acknowledged is sent again
            // by the sender's RetryAsync.
            _channel.BasicConsume(_brokerSetting.Queue, true, consumer);

            return Task.CompletedTask;
        }

        /// <summary>
        /// For a consumer entry the steps run in this order: load the stored event, stop if
        /// ProcessBeforeAsync reports it was already handled, record receipt, run the handler, then
        /// acknowledge. A handler exception skips the acknowledgement, so the sender's retry sends
        /// the event again.
        /// </summary>
        private static async Task ProcessAsync(IServiceProvider services, EventManagerInitilizer e, string routingKey, string message)
        {
            // AddSender has no service collection, so its EventManagerHandler is created here when
            // nothing registered it.
            var handler = (IHandler)(services.GetService(e.Handler)
                ?? (e.Handler == typeof(EventManagerHandler) ? ActivatorUtilities.CreateInstance(services, e.Handler) : null));
            // A consumer handler that is not registered in DI causes the message to be dropped
            // without any log.
            if (handler == null)
            {
                return;
            }

            // Acknowledgement messages skip the record and de-duplication steps and go straight to
            // the handler.
            if (e.Handler == typeof(EventManagerHandler))
            {
                await handler.ExecuteAsync(message);
                return;
            }

            var eventManagerService = services.GetRequiredService<IEventManagerService>();
            var integratedEvent = await eventManagerService.Get(routingKey, message);
            if (await eventManagerService.ProcessBeforeAsync(integratedEvent))
            {
                return;
            }

            await eventManagerService.ReceivedAsync(integratedEvent);
            await handler.ExecuteAsync(message);
            // The acknowledge routing key comes from the received JSON, where the sender wrote it
            // through IntegratedEventBase; case-insensitive reading accepts either casing.
            await eventManagerService.SendAcknowledgeAsync(integratedEvent, message.Deserialize<IntegratedEventBase>().GetAcknowledgeRoutingKey());
        }

        public override void Dispose()
        {
            // The channel is closed before the connection it belongs to.
            _channel.Close();
            _connection.Close();
            base.Dispose();
        }
    }
}
