/*
 * Keeps a static, process-wide list that pairs event types with handler types and routing keys,
 * filled in during service registration. AddConsumer registers the handler with the container and
 * lists it under the event's lowercased type name. AddSender lists EventManagerHandler under that
 * name plus "-ack", unless the event is already listed.
 */
using Microsoft.Extensions.DependencyInjection;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Broker.Models;
using SharedKernel.Broker.Services;

namespace SharedKernel.Broker
{
    public sealed class EventManagerServices
    {
        public static readonly List<EventManagerInitilizer> Events = new List<EventManagerInitilizer>();

        private static readonly EventManagerServices instance = new EventManagerServices();

        /// <summary>
        /// Because the static constructor is explicit, the type is not marked beforefieldinit, so
        /// its static fields are initialized when the type is first used.
        /// </summary>
        static EventManagerServices()
        {

        }

        private EventManagerServices()
        {
        }

        public static EventManagerServices Instance
        {
            get
            {
                return instance;
            }
        }

        public static void AddConsumer<TEvent, THandler>(IServiceCollection services)
            where TEvent : IntegratedEventBase
            where THandler : IHandler
        {
            bool implements = typeof(THandler).GetInterfaces().Any(i => i.FullName == typeof(IHandler).FullName);
            if (!implements)
            {
                throw new Exception(typeof(THandler).Assembly.FullName + "-" + typeof(THandler).Name + " must implement IHandler");
            }

            services.AddTransient(typeof(THandler));

            Events.Add(new EventManagerInitilizer
            {
                Event = typeof(TEvent),
                Handler = typeof(THandler),
                RoutingKey = typeof(TEvent).Name.ToLower()
            });
        }

        public static void AddSender<TEvent>()
                where TEvent : IntegratedEventBase
        {
            // Any existing entry for TEvent wins, including one added by AddConsumer, so AddSender
            // after AddConsumer for the same event adds nothing. Otherwise OrderPlaced gets the
            // key "orderplaced-ack".
            var isExists = Events.Where(a => a.Event == typeof(TEvent)).FirstOrDefault();
            if (isExists != null)
            {
                return;
            }

            Events.Add(new EventManagerInitilizer
            {
                Event = typeof(TEvent),
                Handler = typeof(EventManagerHandler),
                RoutingKey = typeof(TEvent).Name.ToLower() + "-ack"
            });
        }

    }



}
