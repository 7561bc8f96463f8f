using System.Text.Json.Serialization;

namespace SharedKernel.Broker.Services
{
    /// <summary>
    /// Base of the events the event manager sends. The id and the acknowledge routing key are
    /// written into the event's JSON, so the receiver reads them back.
    /// </summary>
    public class IntegratedEventBase
    {
        [JsonInclude]
        private string IntegratedEventId { get; set; }

        [JsonInclude]
        private string AcknowledgeRoutingKey { get; set; }

        public void SetId(string id)
        {
            IntegratedEventId = id;
        }

        public string GetId()
        {
            return IntegratedEventId;
        }

        public void SetAcknowledgeRoutingKey(string acknowledgeRoutingKey)
        {
            AcknowledgeRoutingKey = acknowledgeRoutingKey;
        }

        public string GetAcknowledgeRoutingKey()
        {
            return AcknowledgeRoutingKey;
        }
    }
}
