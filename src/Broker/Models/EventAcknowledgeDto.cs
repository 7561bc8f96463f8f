using SharedKernel.Broker.Services;

namespace SharedKernel.Broker.Models
{
    /// <summary>
    /// Sent back by the receiver; its id is the id of the acknowledged event.
    /// </summary>
    public class EventAcknowledgeDto : IntegratedEventBase
    {
    }
}
