/*
 * Defines the stored activity record, keyed by a string through BaseEntity, combining request
 * details (IP, user agent, versions, publisher) with which user did which activity on which
 * entity.
 */
using System.Net;
using SharedKernel.ActivityTracker.Core.Enums;
using SharedKernel.Common.Enums;
using SharedKernel.Data.Models;

namespace SharedKernel.ActivityTracker.Core.Models
{
    public class Activity : BaseEntity<string>
    {
        public IPAddress IpAddress { get; set; }

        public string UserAgent { get; set; }

        public string ApiVersion { get; set; }

        public string ClientVersion { get; set; }
        public PublisherType? PublisherType { get; set; }
        public string UserId { get; set; }
        public ActivityType ActivityType { get; set; }
        public EntityType EntityType { get; set; }
        /// <summary>
        /// Time is nullable while TotalLength is not, so a record can omit Time but always has a
        /// TotalLength, which is zero by default.
        /// </summary>
        public long? Time { get; set; }
        public string EntityId { get; set; }
        public long TotalLength { get; set; }
    }
}
