namespace SharedKernel.Broker.Models
{
    /// <summary>
    /// One EventServices registration: the event type and the handler that EventWorker runs for it.
    /// </summary>
    public class EventInitilizer
    {
        public Type Event { get; set; }
        public Type Handler { get; set; }

        /// <summary>
        /// The event type's Name exactly as it is, the key that RabbitMQClient.Send(object) uses.
        /// </summary>
        public string GetRoutingKey()
        {
            return Event.Name;
        }
    }
}
