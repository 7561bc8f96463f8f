/*
 * Holds the minute interval that the play-activity loop reads when it is constructed.
 */
namespace SharedKernel.ActivityTracker.Broker.Settings
{
    public class ActiviySetting
    {
        public int ActivityIntervalMinutes { get; set; }
    }
}
