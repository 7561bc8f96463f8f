/*
 * Defines read models for play progress, per-user activity counts and bare video ids.
 */
using SharedKernel.ActivityTracker.Core.Enums;

namespace SharedKernel.ActivityTracker.Dtos.Output
{
    public class ActivityTrackerPlayDto
    {
        public string UserId { get; set; }
        public string EntityId { get; set; }
        /// <summary>
        /// Time is a non-nullable long here, unlike the nullable Time on Activity, so this shape
        /// cannot express a missing time.
        /// </summary>
        public long Time { get; set; }
        public long VideoLen { get; set; }
        public EntityType EntityType { get; set; }
    }

    public class UserActivityListDto
    {
        public string UserId { get; set; }
        public ActivityType ActivityType { get; set; }
        public int ActivityCount { get; set; }
    }
    public class VideoListDto
    {
        public string VideoId { get; set; }
    }
}
