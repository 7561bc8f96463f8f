/*
 * Tells whether an activity targets a video or an event.
 */
namespace SharedKernel.ActivityTracker.Core.Enums
{
    public enum EntityType
    {
        Video,
        Event
    }
}
