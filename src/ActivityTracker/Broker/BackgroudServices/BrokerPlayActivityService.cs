/*
 * Runs a hosted loop that, once per configured interval, opens a fresh DI scope and asks the
 * activity manager to play activities. The constructor turns the minute setting into the timer
 * period. ExecuteAsync then waits on a PeriodicTimer, so the first run comes one full interval
 * after startup, not at startup.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using SharedKernel.ActivityTracker.Broker.Settings;
using SharedKernel.ActivityTracker.Interface;
using SharedKernel.Broker.BackgroudServices;
using SharedKernel.Broker.Services;

namespace SharedKernel.ActivityTracker.Broker.BackgroudServices
{
    public class BrokerPlayActivityService : BackgroundService
    {
        private readonly TimeSpan _period;
        private readonly ILogger<BrokerSenderService> _logger;
        private readonly IServiceScopeFactory _factory;

        public BrokerPlayActivityService(ILogger<BrokerSenderService> logger, IServiceScopeFactory factory, IOptions<ActiviySetting> activiySetting)
        {
            _logger = logger;
            _factory = factory;
            // A zero or negative ActivityIntervalMinutes makes the PeriodicTimer constructor throw
            // when ExecuteAsync starts.
            _period = TimeSpan.FromMinutes(activiySetting.Value.ActivityIntervalMinutes);
        }
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            using PeriodicTimer timer = new PeriodicTimer(_period);

            // If shutdown is requested during the wait, WaitForNextTickAsync throws
            // OperationCanceledException instead of returning false, and that ends ExecuteAsync.
            while (!stoppingToken.IsCancellationRequested && await timer.WaitForNextTickAsync(stoppingToken))
            {
                try
                {
                    // A new scope per tick limits the transient manager and its scoped
                    // dependencies to one run, and they are disposed before the next wait.
                    await using AsyncServiceScope asyncScope = _factory.CreateAsyncScope();
                    await asyncScope.ServiceProvider.GetRequiredService<IActivityManagerService>().PlayActivitiesAsync();
                }
                catch (Exception ex)
                {
                    _logger.LogInformation("exception happended in activity acknowledge service : " + ex.Message);

                    // A failed run is only logged, so the next tick runs as usual.
                }
            }
        }
    }
}
