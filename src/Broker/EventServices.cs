/*
 * Collects the event and handler type pairs that EventWorker binds to its queue and dispatches to,
 * in a static list shared by the whole process. Add registers the handler as transient, so each
 * delivery resolves a new instance. Add must run before EventWorker is constructed, because the
 * bindings are made from this list at that point.
 */
using Microsoft.Extensions.DependencyInjection;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Broker.Models;

namespace SharedKernel.Broker
{
    public sealed class EventServices
    {
        public static readonly List<EventInitilizer> Events = new List<EventInitilizer>();

        private static readonly EventServices instance = new EventServices();

        static EventServices()
        {

        }

        private EventServices()
        {
        }

        public static EventServices Instance
        {
            get
            {
                return instance;
            }
        }

        public static void Add<TEvent, THandler>(IServiceCollection services)
            where THandler : IHandler
        {
            bool implements = typeof(THandler).GetInterfaces().Any(i => i.FullName == typeof(IHandler).FullName);
            if (!implements)
            {
                throw new Exception(typeof(THandler).Assembly.FullName + "-" + typeof(THandler).Name + " must implement IHandler");
            }

            services.AddTransient(typeof(THandler));
            Events.Add(new EventInitilizer
            {
                Event = typeof(TEvent),
                Handler = typeof(THandler)
            });
        }

        

    }



}
