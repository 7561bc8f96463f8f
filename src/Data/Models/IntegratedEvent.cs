/*
 * Message with a routing key, identified by a generated GUID string, together with the log entries
 * recorded for it.
 */
using System.Collections.Generic;

namespace SharedKernel.Data.Models
{

    public class IntegratedEvent : BaseEntity<string>
    {
        public IntegratedEvent()
        {
            // Starts empty, so adding logs to a new event needs no null check.
            IntegratedEventLogs = new List<IntegratedEventLog>();
        }
        public string? Message { get; set; }
        public string? RoutingKey { get; set; }

        public ICollection<IntegratedEventLog> IntegratedEventLogs { get; set; }
    }
}
