/*
 * Records, updates and queries user activity rows on entities through a generic database context,
 * and publishes summaries of them to a message broker. New and updated rows are stamped with
 * client request metadata taken from the request service. Likes act as a toggle: the latest
 * existing like is removed, otherwise a new one is saved, and either way the entity's like count
 * is returned. ActivitiesAsync and PlayActivitiesAsync read a window that ends at the current UTC
 * time and lasts the configured number of minutes, group the rows per user and entity, and publish
 * one UserActivityTrackedEvent only when at least one item results.
 */
#nullable disable
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using SharedKernel.ActivityTracker.Broker.Settings;
using SharedKernel.ActivityTracker.Core.Enums;
using SharedKernel.ActivityTracker.Core.Models;
using SharedKernel.ActivityTracker.Dtos.Handler;
using SharedKernel.ActivityTracker.Dtos.Inputs;
using SharedKernel.ActivityTracker.Dtos.Output;
using SharedKernel.ActivityTracker.Interface;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Common.Extenstions;
using SharedKernel.Common.Objects;
using SharedKernel.Data.Interfaces;
using SharedKernel.Request;


namespace SharedKernel.ActivityTracker.Services;

public class ActivityManagerService : IActivityManagerService
{
    private readonly IDbContext _dbContext;
    private readonly IMessageProducer _messageProducer;
    private readonly ActiviySetting _activiySetting;
    private readonly IClientRequestService _clientRequestService;

    public ActivityManagerService(IDbContext dbContext, IMessageProducer messageProducer, IOptions<ActiviySetting> activiySetting , IClientRequestService clientRequestService)
    {
        _dbContext = dbContext;
        _messageProducer = messageProducer;
        // The settings value is read once here; ActivityIntervalMinutes from it later sets the
        // length of both publishing windows.
        _activiySetting = activiySetting.Value;
        _clientRequestService = clientRequestService;
        
    }

    /// <summary>
    /// Returns the most recently updated Play or Pause row for this user and entity, or null if
    /// there is none; rows flagged Deleted are not excluded.
    /// </summary>
    public async Task<Activity> GetLastActivityByUser(string ownerId, string entityId)
    {
        return await _dbContext.Set<Activity>()
                .Where(a => a.UserId == ownerId)
                .Where(a => a.ActivityType == ActivityType.Play || a.ActivityType == ActivityType.Pause)
                .Where(a => a.EntityId == entityId)
                .OrderByDescending(a => a.UpdatedOn)
                .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Entries are handled in list order and the method returns as soon as it handles a Like, so
    /// entries after a Like are not processed; an empty list saves nothing and returns Ok with no
    /// data.
    /// </summary>
    public async Task<Output> AddAsync(List<AddActivityDto> dtos)
    {
        // Request metadata is read once and copied onto every row built in the loop.
        var request = _clientRequestService.Get(); 
        var activitiesToAdd = new List<Activity>();
        
        foreach (var dto in dtos)
        {
            var activityType = dto.ActivityType;
            
            if (activityType == ActivityType.Like)
            {
                // CheckActivityUser does not filter on Deleted, so any matching like row, deleted
                // or not, turns this call into a removal.
                var existingLike = await CheckActivityUser(dto.EntityId, dto.UserId, activityType);
                
                if (existingLike != null)
                {
                    // Removing and saving before counting makes the returned count already reflect
                    // the unlike.
                    _dbContext.Set<Activity>().Remove(existingLike);
                    await _dbContext.SaveAsync();
                    
                    // Rows collected for earlier entries in the list are not saved on this path.
                    return Output.Ok(new ActivityCountDto { Count = await GetEntityLikeActivityCount(dto.EntityId) });
                }
            }
            
            var newActivity = new Activity
            {
                IpAddress = request.IpAddress,
                UserAgent = request.UserAgent,
                ApiVersion = request.ApiVersion,
                ClientVersion = request.ClientVersion,
                PublisherType = request.PublisherType,
                UserId = dto.UserId,
                ActivityType = activityType,
                EntityId = dto.EntityId,
                EntityType = dto.EntityType,
                Time = dto.Time,
                TotalLength = dto.TotalLength
            };

            activitiesToAdd.Add(newActivity);
            
            // For a new Like, every row collected so far, including earlier non-like entries, is
            // saved in the same call before the like count is returned.
            if (activityType == ActivityType.Like)
            {
                _dbContext.Set<Activity>().AddRange(activitiesToAdd);
                await _dbContext.SaveAsync();
                
                return Output.Ok(new ActivityCountDto { Count = await GetEntityLikeActivityCount(dto.EntityId) });
            }
        }
        
        // Reached only when the list held no Like, so all rows go into a single save.
        _dbContext.Set<Activity>().AddRange(activitiesToAdd);
        await _dbContext.SaveAsync();
        
        return Output.Ok();    
    }

    /// <summary>
    /// Loads the row by Id; when none exists it returns BadRequest carrying null. Otherwise it
    /// overwrites type, time, request metadata and UpdatedOn, and leaves UserId, EntityId,
    /// EntityType and TotalLength as they were.
    /// </summary>
    public async Task<Output> UpdateAsync(string Id, UpdateActivityDto dto)
    {
        var request = _clientRequestService.Get(); 

        
        var activityToUpdate = await _dbContext.Set<Activity>()
            .Where(a => a.Id == Id)
            .FirstOrDefaultAsync();
        
        if (activityToUpdate == null)
        {
            return Output.BadRequest<Activity>(activityToUpdate);
        }
        
        activityToUpdate.ActivityType = dto.ActivityType;
        activityToUpdate.Time = dto.Time;
        activityToUpdate.IpAddress = request.IpAddress;
        activityToUpdate.UserAgent = request.UserAgent;
        activityToUpdate.ApiVersion = request.ApiVersion;
        activityToUpdate.ClientVersion = request.ClientVersion;
        activityToUpdate.PublisherType = request.PublisherType;
        // UpdatedOn must be refreshed because GetLastActivityByUser and CheckActivityUser pick the
        // latest row by ordering on it.
        activityToUpdate.UpdatedOn = DateTimeExtention.UtcNow();

        _dbContext.Set<Activity>().Update(activityToUpdate);
        
        await _dbContext.SaveAsync();

        return Output.Ok();
    }

    /// <summary>
    /// Returns an unexecuted query of distinct entity ids for the user and type, skipping deleted
    /// rows; the database is hit only when the caller enumerates it.
    /// </summary>
    public IQueryable<VideoListDto> GetEntityList(string userId, ActivityType activityType)
    {
        return  _dbContext.Set<Activity>()
            .Where(x=> x.UserId == userId &&
                       x.ActivityType == activityType &&
                       x.Deleted == false)
            .Select(x => new VideoListDto()
            {
                VideoId = x.EntityId

            })
            .Distinct();
    }

    /// <summary>
    /// Newest row by UpdatedOn for the given type, entity and user, or null; the Deleted flag is
    /// not checked.
    /// </summary>
    public async Task<Activity> CheckActivityUser(string entityId, string userId, ActivityType activityType)
    {
        return await _dbContext.Set<Activity>()
            .Where(a => a.ActivityType == activityType)
            .Where(a => a.EntityId == entityId)
            .Where(a => a.UserId == userId)
            .OrderByDescending(a => a.UpdatedOn)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// ISLiked, ISBooKmarcked and IsEntityUserActivityValidAsync are existence checks built on
    /// CheckActivityUser, so a deleted row still counts as true.
    /// </summary>
    public async Task<bool> ISLiked(string entityId, string userId )
    {
        var entity = await CheckActivityUser(entityId, userId, ActivityType.Like);
        
        return entity != null;    
     
    }
    
    public async Task<bool> ISBooKmarcked(string entityId, string userId)
    {
        var entity = await CheckActivityUser(entityId, userId, ActivityType.Bookmark);
        
        return entity != null;                    
     
    }

    public async Task<bool> IsEntityUserActivityValidAsync(string entityId, string userId, ActivityType activityType)
    {
        var entity = await CheckActivityUser(entityId, userId, activityType);
        
        return entity != null;    
    }
    
    /// <summary>
    /// Grouping and counting run in the database, giving one entry per user and activity type among
    /// the entity's non-deleted rows.
    /// </summary>
    public async Task<List<UserActivityListDto>> GetUserActivityByEntityId(string entityId)
    {
        return await _dbContext.Set<Activity>().Where(x => x.EntityId == entityId && x.Deleted == false)
            .GroupBy(x => new { x.UserId, x.ActivityType }).Select(group => new UserActivityListDto
            {
                UserId = group.Key.UserId,
                ActivityType = group.Key.ActivityType,
                ActivityCount = group.Count()
            }).ToListAsync();
        
    }
    
    /// <summary>
    /// Unlike CheckActivityUser, this count excludes deleted rows.
    /// </summary>
    public async Task<int> GetEntityLikeActivityCount(string entityId)
    {
        return await _dbContext.Set<Activity>()
            .CountAsync(a => a.ActivityType == ActivityType.Like && a.EntityId == entityId && !a.Deleted);
    }
    
    
    /// <summary>
    /// Skip and Take apply to raw rows before grouping, and grouping runs in memory, so each count
    /// covers only this page and a key whose rows span two pages yields an item from each page;
    /// Percent is always 0.
    /// </summary>
    public async Task<List<UserActivityTrackedItemEvent>> DataSyncActivityWihoutPlay(int skip, int take)
    {
        var items = await _dbContext.Set<Activity>().Where(a=> a.ActivityType != ActivityType.Play)
            .Where(a=> a.ActivityType != ActivityType.Pause)
            .Skip(skip)
            .Take(take)
            .Select(a => new
            {
                a.UserId,
                a.EntityId,
                a.ActivityType,
                a.EntityType
            })
            .ToListAsync();

        return items
            .GroupBy(a => new
            {
                a.UserId,
                a.EntityId,
                a.ActivityType,
                a.EntityType
            })
            .Select(g => new UserActivityTrackedItemEvent
            {
                UserId = g.Key.UserId,
                EntityId = g.Key.EntityId,
                EntityType = g.Key.EntityType.ToString(),
                ActivityType = g.Key.ActivityType.ToString(),
                Count = g.Count(), 
                Percent = 0
            })
            .ToList();
    }
    
    /// <summary>
    /// Each row's ActivityType is cast through object to T and matched against the list, so the
    /// list is expected to hold ActivityType values. Both window bounds are inclusive and deleted
    /// rows are not filtered.
    /// </summary>
    public async Task<List<UserActivityTrackedItemEvent>> GetUserSpecialActivities<T>(
        DateTime from,
        DateTime to,
        List<T> activityTypes)
    {
        var items = await _dbContext.Set<Activity>()
            .Where(a => a.CreatedOn >= from)
            .Where(a => a.CreatedOn <= to)
            .Where(a => activityTypes.Contains((T)(object)a.ActivityType))
            .Select(a => new
            {
                a.UserId,
                a.EntityId,
                a.ActivityType,
                a.EntityType
            })
            .ToListAsync();

        return items
            .GroupBy(a => new
            {
                a.UserId,
                a.EntityId,
                a.ActivityType,
                a.EntityType
            })
            .Select(g => new UserActivityTrackedItemEvent
            {
                UserId = g.Key.UserId,
                EntityId = g.Key.EntityId,
                EntityType = g.Key.EntityType.ToString(),
                ActivityType = g.Key.ActivityType.ToString(),
                Count = g.Count(), 
                Percent = 0
            })
            .ToList();
    }

    /// <summary>
    /// Example: with ActivityIntervalMinutes of 5, the window runs from five minutes before now up
    /// to now.
    /// </summary>
    public async Task ActivitiesAsync<T>(List<T> activityTypes)
    {
        var to = DateTime.UtcNow;
        var from = to.AddMinutes(-1 * _activiySetting.ActivityIntervalMinutes);
                    
        var userSpecialActivityEvents =
            await GetUserSpecialActivities(from, to, activityTypes);
                        
        // An empty result publishes nothing, so the broker never receives an event with no
        // activities.
        if (!userSpecialActivityEvents.Any())
        {
            return;
        }

        var trackEvent = new UserActivityTrackedEvent()
        {
            Activities = userSpecialActivityEvents,
        };
                        
        _messageProducer.Publish(trackEvent);
    }

    /// <summary>
    /// Same window and publish rules as ActivitiesAsync, but the items come from Play rows
    /// converted into view counts and percentages.
    /// </summary>
    public async Task PlayActivitiesAsync()
    {
        var to = DateTime.UtcNow;
        var from = to.AddMinutes(-1 * _activiySetting.ActivityIntervalMinutes); 
        var userPlayActivityEvents = await GetUserPlayActivities(from, to);
        
        if (!userPlayActivityEvents.Any())
        {
            return;
        }

        var trackEvent = new UserActivityTrackedEvent()
        {
            Activities = userPlayActivityEvents,
        };
                        
        _messageProducer.Publish(trackEvent);
    }

    /// <summary>
    /// Flattens the one-item or empty list that GetPlayActivity returns for each grouped play
    /// summary.
    /// </summary>
    private async Task<List<UserActivityTrackedItemEvent>> GetUserPlayActivities(DateTime from, DateTime to)
    {
        var activityTrackers = await GetUserPlayActivitiesAsync(from, to);

        var result = new List<UserActivityTrackedItemEvent>();
        foreach (var activityTracker in activityTrackers)
        {
            var playTrackItem = GetPlayActivity(activityTracker);
            if (playTrackItem != null)
            {
                result.AddRange(playTrackItem);
            }
        }

        return result;
    }

    private async Task<List<ActivityTrackerPlayDto>> GetUserPlayActivitiesAsync(DateTime fromDate, DateTime toDate)
    {
        // Each Play row's Time is bucketed as (Time / 15) * 15, which with integer division rounds
        // down to a multiple of 15, for example 44 to 30 and 14 to 0.
        var activities = await _dbContext.Set<Activity>()
            .Where(a=> a.ActivityType == ActivityType.Play)
            .Where(a => a.CreatedOn >= fromDate && a.CreatedOn <= toDate)
            .Select(a => new
            {
                a.UserId,
                a.EntityId,
                DiffTime = (a.Time / 15) * 15,
                a.TotalLength,
                a.EntityType
            })
            .ToListAsync();
        
        // Buckets under 15, and null ones, fail this filter, so plays shorter than 15 are dropped.
        // Each user, entity and type group then sums its buckets and keeps the largest TotalLength
        // as the video length.
        return activities
            .Where(x => x.DiffTime >= 15) 
            .GroupBy(a => new
            {
                a.UserId,
                a.EntityId,
                a.EntityType
            })
            .Select(x => new ActivityTrackerPlayDto()
            {
                UserId = x.Key.UserId,
                EntityId = x.Key.EntityId,
                Time = x.Sum(a => a.DiffTime) ?? 0,
                VideoLen = x.Max(a => a.TotalLength),
                EntityType = x.Key.EntityType
            })
            .ToList();
    }
    
    /// <summary>
    /// Splits total watched time by video length into whole plays and the leftover fraction as a
    /// percentage: Time 150 with VideoLen 60 gives 2.5, so Count is 2 and Percent is 50.
    /// </summary>
    private static List<UserActivityTrackedItemEvent> GetPlayActivity(ActivityTrackerPlayDto activityTracker)
    {
        var trackItems = new List<UserActivityTrackedItemEvent>();

        // Casting Time to float makes this a floating-point division, so the fraction is not
        // truncated before it is split.
        var countAndPercent = (float)activityTracker.Time / activityTracker.VideoLen; 
        var count = (int)countAndPercent;
        var percent = (int)((countAndPercent - count) * 100); 
        
        // Only non-negative results produce an item; otherwise the list stays empty and the caller
        // adds nothing.
        if (count >= 0 && percent >= 0)
        {
            trackItems.Add(new UserActivityTrackedItemEvent()
            {
                UserId = activityTracker.UserId,
                EntityId = activityTracker.EntityId,
                ActivityType = ActivityType.Play.ToString(),
                EntityType = activityTracker.EntityType.ToString(),
                Count = count,
                Percent = percent,
            });

        }

        return trackItems;
    }
}
