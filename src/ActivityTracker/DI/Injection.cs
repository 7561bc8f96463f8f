/*
 * Registers only the activity manager as transient. If both this extension and the broker
 * extension run, a single resolution of IActivityManagerService gets whichever registration was
 * made last.
 */
using Microsoft.Extensions.DependencyInjection;
using SharedKernel.ActivityTracker.Interface;
using SharedKernel.ActivityTracker.Services;

namespace SharedKernel.ActivityTracker.DI
{
    public static class Injection
    {
        public static void InjectRalnotiaSharedKernelActivityTrackersServices(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddTransient(typeof(IActivityManagerService), typeof(ActivityManagerService));
        }
    }
}
