namespace SharedKernel.Broker.Models
{
    /// <summary>
    /// One EventManagerServices registration: a consumer's event, or a sender's acknowledgement.
    /// </summary>
    public class EventManagerInitilizer
    {
        public Type Event { get; set; }
        public Type Handler { get; set; }
        public string RoutingKey { get; set; }
    }
}
