/*
 * Log entry of one type, tied to its parent IntegratedEvent through IntegratedEventId.
 */
using SharedKernel.Broker.Enums;

namespace SharedKernel.Data.Models
{
    public class IntegratedEventLog : BaseEntity<string>
    {
        public string IntegratedEventId { get; set; }

        public IntegratedEvent IntegratedEvent { get; set; }

        public IntegratedEventLogType IntegratedEventLogType { get; set; }
    }
}
