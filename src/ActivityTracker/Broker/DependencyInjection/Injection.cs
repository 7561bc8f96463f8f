/*
 * Adds an IServiceCollection extension that registers the activity manager and the event manager
 * as transient, so each resolution gets its own instance, including the one made in each scope the
 * play-activity loop opens.
 */
using Microsoft.Extensions.DependencyInjection;
using SharedKernel.ActivityTracker.Interface;
using SharedKernel.ActivityTracker.Services;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Broker.Services;

namespace SharedKernel.ActivityTracker.Broker.DependencyInjection
{
    public static class Injection
    {
        public static void InjectRalnotiaSharedKernelActivityBrokerServices(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddTransient<IActivityManagerService, ActivityManagerService>();
            serviceCollection.AddTransient<IEventManagerService, EventManagerService>();
        }
    }
}
