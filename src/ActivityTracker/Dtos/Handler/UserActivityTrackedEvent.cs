/*
 * Carries a batch of per-user, per-entity activity summaries, with the activity and entity types
 * held as strings and Count and Percent as integers.
 */
namespace SharedKernel.ActivityTracker.Dtos.Handler
{
    public class UserActivityTrackedEvent
    {
        public List<UserActivityTrackedItemEvent> Activities { get; set; }
    }
    public class UserActivityTrackedItemEvent
    {
        public string UserId { get; set; }
        public string EntityId { get; set; }
        public string ActivityType { get; set; }
        public string EntityType { get; set; }
        public int Count { get; set; }
        public int Percent { get; set; }

    }

}
