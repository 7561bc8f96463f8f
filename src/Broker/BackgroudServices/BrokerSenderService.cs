/*
 * Runs IEventManagerService.RetryAsync on a fixed timer until the host stops. Each run resolves
 * the service in a fresh scope. A failure in one run is logged, and the loop waits for the next
 * tick.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Broker.Settings;

namespace SharedKernel.Broker.BackgroudServices
{
    /// <summary>
    /// Hosted service that re-sends unacknowledged events once per SendRetryIntervalMinutes.
    /// </summary>
    public class BrokerSenderService : BackgroundService
    {
        private readonly TimeSpan _period;
        private readonly ILogger<BrokerSenderService> _logger;
        private readonly IServiceScopeFactory _factory;

        public BrokerSenderService(ILogger<BrokerSenderService> logger, IServiceScopeFactory factory, IOptions<BrokerSetting> brokerSetting)
        {
            _logger = logger;
            _factory = factory;
            // The period is read once at construction, so a changed setting takes effect only
            // after a restart. It must be a positive number of minutes, because PeriodicTimer
            // rejects a zero period; for example, 5 gives a retry every five minutes.
            _period = TimeSpan.FromMinutes(brokerSetting.Value.SendRetryIntervalMinutes);
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            using PeriodicTimer timer = new PeriodicTimer(_period);

            // The first retry comes one period after start, not at start. On shutdown,
            // WaitForNextTickAsync throws outside the try, which ends ExecuteAsync rather than
            // being logged.
            while (!stoppingToken.IsCancellationRequested && await timer.WaitForNextTickAsync(stoppingToken))
            {
                try
                {
                    // A new scope per tick, so the DbContext behind the event manager is not held
                    // across runs.
                    await using AsyncServiceScope asyncScope = _factory.CreateAsyncScope();
                    await asyncScope.ServiceProvider.GetRequiredService<IEventManagerService>().RetryAsync();
                }
                catch (Exception ex)
                {
                    // Only the message is logged, and the loop goes on to the next tick.
                    _logger.LogInformation("exception happended in broker sender service : " + ex.Message);
                }
            }
        }
    }
}
