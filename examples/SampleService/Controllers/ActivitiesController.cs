/*
 * Serves the activity tracker, the event manager and the token service over HTTP. Each action
 * passes its route, query or body values straight to one injected service and wraps what comes
 * back with ProcessOutput from ApiControllerBase. Results that are not already an Output are
 * wrapped in Output.Ok first, so those actions always give an Ok output.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using SharedKernel.ActivityTracker.Core.Enums;
using SharedKernel.ActivityTracker.Dtos.Inputs;
using SharedKernel.ActivityTracker.Interface;
using SharedKernel.Api;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Common;
using SharedKernel.Common.Objects;
using SharedKernel.Token.Interfaces;

namespace SampleService.Controllers;

[ApiVersion("1.0")]
public class ActivitiesController(IActivityManagerService activityManager, IEventManagerService eventManager, ITokenService tokenService) : ApiControllerBase
{
    [HttpPost]
    public async Task<JsonOutputApi> Add(List<AddActivityDto> dtos) => ProcessOutput(await activityManager.AddAsync(dtos));

    [HttpPut("{id}")]
    public async Task<JsonOutputApi> Update(string id, UpdateActivityDto dto) => ProcessOutput(await activityManager.UpdateAsync(id, dto));

    [HttpGet("last")]
    public async Task<JsonOutputApi> Last(string userId, string entityId)
    {
        var activity = await activityManager.GetLastActivityByUser(userId, entityId);
        // Both branches use Output.Ok, so an unknown user or entity gives an Ok output with null
        // data rather than NotFound. Only four fields of the activity are sent.
        return ProcessOutput(Output.Ok(activity == null ? null : new { activity.Id, activity.ActivityType, activity.Time, activity.UpdatedOn }));
    }

    [HttpGet("entities")]
    public async Task<JsonOutputApi> Entities(string userId, ActivityType activityType) =>
        ProcessOutput(Output.Ok(await activityManager.GetEntityList(userId, activityType).ToListAsync()));

    [HttpGet("liked")]
    public async Task<JsonOutputApi> Liked(string entityId, string userId) => ProcessOutput(Output.Ok(await activityManager.ISLiked(entityId, userId)));

    [HttpGet("bookmarked")]
    public async Task<JsonOutputApi> Bookmarked(string entityId, string userId) => ProcessOutput(Output.Ok(await activityManager.ISBooKmarcked(entityId, userId)));

    [HttpGet("users")]
    public async Task<JsonOutputApi> Users(string entityId) => ProcessOutput(Output.Ok(await activityManager.GetUserActivityByEntityId(entityId)));

    [HttpGet("likes")]
    public async Task<JsonOutputApi> Likes(string entityId) => ProcessOutput(Output.Ok(await activityManager.GetEntityLikeActivityCount(entityId)));

    /// <summary>
    /// [Authorize] rejects requests without a valid token before the action runs; the action then
    /// reads the bearer token again to return its user id.
    /// </summary>
    [Authorize]
    [HttpGet("me")]
    public JsonOutputApi Me() => ProcessOutput(tokenService.GetUserIdIfAuthorize());

    [HttpPost("event")]
    public async Task<JsonOutputApi> SendEvent(string text)
    {
        // SampleEvent carries IntegratedEventQueue("sample-service"), so AddAsync sends it to that
        // queue, where this service's own consumer receives it.
        await eventManager.AddAsync(new SampleEvent { Text = text });
        return ProcessOutput(Output.Ok());
    }
}
