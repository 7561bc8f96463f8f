/*
 * Defines the inputs for adding and updating activities, plus small holders for a count and a
 * range.
 */
using SharedKernel.ActivityTracker.Core.Enums;

namespace SharedKernel.ActivityTracker.Dtos.Inputs
{
    public class AddActivityDto
    {
        public string UserId { get; set; }
        public ActivityType ActivityType { get; set; }
        public string EntityId { get; set; }
        public EntityType EntityType { get; set; }
        public long? Time { get; set; }
        public long TotalLength { get; set; }
    }
    public class ActivityCountDto
    {
        public long Count { get; set; }
    }
    /// <summary>
    /// From and To are set from the primary constructor parameters but stay settable afterwards.
    /// </summary>
    public class PlayRangeDto(int from, int to)
    {
        public int From { get; set; } = from;
        public int To { get; set; } = to;
    }
    /// <summary>
    /// Adds only an Id on top of every field used for adding.
    /// </summary>
    public class UpdateActivityDto : AddActivityDto
    {
        public string Id { get; set; }
    }
}
