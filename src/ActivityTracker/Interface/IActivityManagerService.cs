/*
 * Declares the activity manager contract: saving and updating activities, the play processing run
 * by the background loop, a paged sync that returns tracked-item summaries, and lookups of like
 * counts, bookmark and like state, and a user's last or valid activity.
 */
using SharedKernel.ActivityTracker.Core.Enums;
using SharedKernel.ActivityTracker.Core.Models;
using SharedKernel.ActivityTracker.Dtos.Handler;
using SharedKernel.ActivityTracker.Dtos.Inputs;
using SharedKernel.ActivityTracker.Dtos.Output;
using SharedKernel.Common.Objects;

namespace SharedKernel.ActivityTracker.Interface
{
    public interface IActivityManagerService
    {
        Task ActivitiesAsync<T>(List<T> activityTypes);
        /// <summary>
        /// skip and take page the result, and each item has the same shape that
        /// UserActivityTrackedEvent carries in batches.
        /// </summary>
        Task<List<UserActivityTrackedItemEvent>> DataSyncActivityWihoutPlay(int skip, int take);
        public Task PlayActivitiesAsync();
        Task<Output> AddAsync(List<AddActivityDto> dto);
        Task<Output> UpdateAsync(string Id, UpdateActivityDto dto);
        Task<List<UserActivityListDto>> GetUserActivityByEntityId(string entityId);
        /// <summary>
        /// Returns an IQueryable, so filtering or paging that the caller adds runs only when the
        /// query is enumerated.
        /// </summary>
        IQueryable<VideoListDto> GetEntityList(string userId, ActivityType activityType);
        Task<Activity> GetLastActivityByUser(string ownerId, string entityId);
        Task<int> GetEntityLikeActivityCount(string entityId);
        Task<bool> ISBooKmarcked(string entityId, string userId);
        Task<bool> ISLiked(string entityId, string userId);
        Task<bool> IsEntityUserActivityValidAsync(string entityId, string userId, ActivityType activityType);
    }


}
