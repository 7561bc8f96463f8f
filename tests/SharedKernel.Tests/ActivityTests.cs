/*
 * Runs the activity service end to end against a test database and RabbitMQ. The constructor
 * builds a host, and each test resolves IActivityManagerService and TestDbContext from one shared
 * scope. Tests write activities through AddAsync and check them through the service's queries or
 * straight from the table. The two publishing tests start the host so EventWorker consumes the bus
 * queue. In those tests UserActivityTrackedHandler collects what the service publishes, and
 * PublishedItemsAsync picks out this test's entity. TimedServicesTests separately checks that the
 * two timed services keep running after a failed run.
 */
using System.Collections.Concurrent;
using System.Net;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using SharedKernel.ActivityTracker.Broker.BackgroudServices;
using SharedKernel.ActivityTracker.Core.Enums;
using SharedKernel.ActivityTracker.Core.Models;
using SharedKernel.ActivityTracker.Dtos.Handler;
using SharedKernel.ActivityTracker.Dtos.Inputs;
using SharedKernel.ActivityTracker.Interface;
using SharedKernel.Broker;
using SharedKernel.Broker.BackgroudServices;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Common.Enums;
using SharedKernel.Common.Extenstions;
using SharedKernel.Common.Objects;

namespace SharedKernel.Tests;

public class UserActivityTrackedHandler : IHandler
{
    /// <summary>
    /// Static, so the handler the worker resolves and the test see one queue, and it outlives each
    /// test. ConcurrentQueue because the worker enqueues on its own thread while the test reads.
    /// </summary>
    public static readonly ConcurrentQueue<UserActivityTrackedEvent> Events = new();

    public Task ExecuteAsync(string message)
    {
        Events.Enqueue(message.Deserialize<UserActivityTrackedEvent>());
        return Task.CompletedTask;
    }
}

[Collection("Broker")]
public class ActivityTests : IDisposable
{
    private readonly IHost _host;
    private readonly IServiceScope _scope;
    /// <summary>
    /// A new entity id per test keeps this test's rows and published events apart from other tests.
    /// </summary>
    private readonly string _entity = Guid.NewGuid().ToString();

    public ActivityTests()
    {
        // The bus queue persists between runs, so it is removed first to keep old
        // UserActivityTrackedEvent messages away from the handler.
        BrokerHost.DeleteQueues(BrokerHost.BusQueue);
        var builder = BrokerHost.Builder("sharedkernel_activity", BrokerHost.SenderQueue);
        EventServices.Add<UserActivityTrackedEvent, UserActivityTrackedHandler>(builder.Services);
        builder.Services.AddHostedService<EventWorker>();
        // Built but not started; only the publishing tests call StartAsync, so the others run
        // without the worker.
        _host = TestHost.Build(builder);
        _scope = _host.Services.CreateScope();
        // Request data that AddAsync is expected to copy onto each stored row, as the first test
        // reads back from its View row.
        TestHost.SetRequest("10.0.0.7", ("User-Agent", "tests-agent"), ("ClientVersion", "3.2"), ("PublisherType", "Myket"));
    }

    private IActivityManagerService Service => _scope.ServiceProvider.GetRequiredService<IActivityManagerService>();

    private TestDbContext Context => _scope.ServiceProvider.GetRequiredService<TestDbContext>();

    private AddActivityDto Dto(string user, ActivityType type, long? time = null, long length = 0, string entity = null) =>
        new() { UserId = user, ActivityType = type, EntityId = entity ?? _entity, EntityType = EntityType.Event, Time = time, TotalLength = length };

    /// <summary>
    /// Sets Deleted straight in the table, bypassing the service, so the query test can check that
    /// deleted rows are left out.
    /// </summary>
    private async Task SoftDeleteAsync(string user, ActivityType type)
    {
        await Context.Set<Activity>().Where(a => a.UserId == user && a.ActivityType == type && a.EntityId == _entity)
            .ExecuteUpdateAsync(a => a.SetProperty(x => x.Deleted, true));
    }

    /// <summary>
    /// Waits up to ten seconds for an event about this entity, then requires exactly one, which is
    /// how the tests show an activity is published once.
    /// </summary>
    private async Task<List<UserActivityTrackedItemEvent>> PublishedItemsAsync()
    {
        await BrokerHost.WaitUntil(() => Task.FromResult(UserActivityTrackedHandler.Events.Any(a => a.Activities.Any(i => i.EntityId == _entity))));
        return Assert.Single(UserActivityTrackedHandler.Events, a => a.Activities.Any(i => i.EntityId == _entity)).Activities;
    }

    [Fact]
    public async Task AddStoresClientDataAndLikeToggles()
    {
        // Count is expected to be 1 here, with only u2's Like, and again after u1 likes twice. The
        // second Like by the same user undoes the first, as ISLiked then confirms.
        var added = await Service.AddAsync(new List<AddActivityDto> { Dto("u1", ActivityType.View), Dto("u2", ActivityType.Like) });
        Assert.Equal(1, Assert.IsType<Output<ActivityCountDto>>(added).Data.Count);

        var view = await Context.Set<Activity>().SingleAsync(a => a.ActivityType == ActivityType.View);
        Assert.Equal(IPAddress.Parse("10.0.0.7"), view.IpAddress);
        Assert.Equal("tests-agent", view.UserAgent);
        Assert.Equal("3.2", view.ClientVersion);
        Assert.Equal(PublisherType.Myket, view.PublisherType);
        Assert.Equal(EntityType.Event, view.EntityType);

        await Service.AddAsync(new List<AddActivityDto> { Dto("u1", ActivityType.Like) });
        var toggled = await Service.AddAsync(new List<AddActivityDto> { Dto("u1", ActivityType.Like) });
        Assert.Equal(OutputStatus.Ok, toggled.Status);
        Assert.Equal(1, Assert.IsType<Output<ActivityCountDto>>(toggled).Data.Count);
        Assert.False(await Service.ISLiked(_entity, "u1"));
    }

    [Fact]
    public async Task UpdateMakesTheActivityTheLatestAndUnknownIdIsBadRequest()
    {
        await Service.AddAsync(new List<AddActivityDto> { Dto("u1", ActivityType.Play, 10, 60), Dto("u1", ActivityType.Pause, 20, 60) });
        var play = await Context.Set<Activity>().SingleAsync(a => a.ActivityType == ActivityType.Play);

        // Changing the Play row, first at 10 s, to Pause at 40 must make it u1's last activity,
        // ahead of the Pause added after it at 20 s. An unknown id gives BadRequest.
        var updated = await Service.UpdateAsync(play.Id, new UpdateActivityDto { ActivityType = ActivityType.Pause, Time = 40 });
        var unknown = await Service.UpdateAsync(Guid.NewGuid().ToString(), new UpdateActivityDto());

        Assert.Equal(OutputStatus.Ok, updated.Status);
        Assert.Equal(OutputStatus.BadRequest, unknown.Status);
        var last = await Service.GetLastActivityByUser("u1", _entity);
        Assert.Equal(play.Id, last.Id);
        Assert.Equal(40, last.Time);
    }

    [Fact]
    public async Task QueriesLeaveDeletedRowsOutOfListsAndCounts()
    {
        // u1 gets two Views, a Bookmark here and one on "other"; u2 gets one View. After the Likes
        // and soft deletes below, u2 has no live row on this entity.
        await Service.AddAsync(new List<AddActivityDto>
        {
            Dto("u1", ActivityType.Bookmark), Dto("u1", ActivityType.View), Dto("u1", ActivityType.View),
            Dto("u2", ActivityType.View), Dto("u1", ActivityType.Bookmark, entity: "other"),
        });
        await Service.AddAsync(new List<AddActivityDto> { Dto("u1", ActivityType.Like) });
        await Service.AddAsync(new List<AddActivityDto> { Dto("u2", ActivityType.Like) });
        await SoftDeleteAsync("u2", ActivityType.Like);
        await SoftDeleteAsync("u2", ActivityType.View);

        // Only u1's Like is counted, giving 1. u1's Bookmark list covers both entities through
        // VideoId. The per-user counts hold u1's three types, with View at 2, and nothing for u2.
        Assert.True(await Service.ISLiked(_entity, "u1"));
        Assert.True(await Service.ISBooKmarcked(_entity, "u1"));
        Assert.False(await Service.ISBooKmarcked(_entity, "u2"));
        Assert.True(await Service.IsEntityUserActivityValidAsync(_entity, "u1", ActivityType.View));
        Assert.Equal(1, await Service.GetEntityLikeActivityCount(_entity));
        Assert.Equal(new[] { "other", _entity }.OrderBy(a => a),
            Service.GetEntityList("u1", ActivityType.Bookmark).Select(a => a.VideoId).AsEnumerable().OrderBy(a => a));
        var counts = await Service.GetUserActivityByEntityId(_entity);
        Assert.Equal(new[] { "u1 Like 1", "u1 Bookmark 1", "u1 View 2" }.OrderBy(a => a),
            counts.Select(a => $"{a.UserId} {a.ActivityType} {a.ActivityCount}").OrderBy(a => a));
    }

    [Fact]
    public async Task DataSyncGroupsOnePageWithoutPlayAndPause()
    {
        await Service.AddAsync(new List<AddActivityDto>
        {
            Dto("u1", ActivityType.Play, 30, 60), Dto("u1", ActivityType.Pause, 30, 60),
            Dto("u1", ActivityType.View), Dto("u1", ActivityType.View), Dto("u1", ActivityType.Share),
        });

        // Play and Pause are left out, so the groups are View 2 and Share 1. With a second
        // argument of 1, one group comes back with Count 1. No entity filter applies, so the
        // expectations assume only this test's rows exist.
        var items = await Service.DataSyncActivityWihoutPlay(0, 10);
        var page = await Service.DataSyncActivityWihoutPlay(0, 1);

        Assert.Equal(new[] { "Share 1", "View 2" }, items.Select(a => $"{a.ActivityType} {a.Count}").OrderBy(a => a));
        Assert.All(items, a => Assert.Equal("Event", a.EntityType));
        Assert.Equal(1, Assert.Single(page).Count);
    }

    [Fact]
    public async Task SpecialActivitiesArePublishedOnceAndNothingForAnEmptyWindow()
    {
        await _host.StartAsync();
        await Service.AddAsync(new List<AddActivityDto> { Dto("u1", ActivityType.Share), Dto("u1", ActivityType.Share), Dto("u2", ActivityType.View) });

        // No Bookmark rows exist, so this call should publish nothing for this entity. The Share
        // call sends u1's two Shares as one item with Count 2, and u2's View is in neither
        // request.
        await Service.ActivitiesAsync(new List<ActivityType> { ActivityType.Bookmark });
        await Service.ActivitiesAsync(new List<ActivityType> { ActivityType.Share });

        var item = Assert.Single(await PublishedItemsAsync());
        Assert.Equal(("u1", "Share", "Event", 2), (item.UserId, item.ActivityType, item.EntityType, item.Count));
        await _host.StopAsync();
    }

    [Fact]
    public async Task PlaysArePublishedAsWholePlaysAndPercentOfTheVideo()
    {
        await _host.StartAsync();
        // All lengths are 30. u1's times 31, 15 and 14 must come out as one item with Count 1 and
        // Percent 50, and u2's single 7 as no item.
        await Service.AddAsync(new List<AddActivityDto>
        {
            Dto("u1", ActivityType.Play, 31, 30), Dto("u1", ActivityType.Play, 15, 30), Dto("u1", ActivityType.Play, 14, 30),
            Dto("u2", ActivityType.Play, 7, 30),
        });

        await Service.PlayActivitiesAsync();

        var item = Assert.Single(await PublishedItemsAsync());
        Assert.Equal(("u1", "Play", "Event", 1, 50), (item.UserId, item.ActivityType, item.EntityType, item.Count, item.Percent));
        await _host.StopAsync();
    }

    public void Dispose()
    {
        // The scope belongs to the host's provider, so it is disposed before the host.
        _scope.Dispose();
        _host.Dispose();
    }
}

public class TimedServicesTests
{
    [Fact]
    public async Task TimedServicesGoOnAfterAFailedRun()
    {
        // The database is never created, so each run fails as it would in a database outage.
        var builder = BrokerHost.Builder("sharedkernel_never_created", BrokerHost.SenderQueue);
        // One-minute intervals put at least one run, and its failure, inside the 70-second wait.
        builder.Configuration["ActiviySetting:ActivityIntervalMinutes"] = "1";
        builder.Configuration["BrokerSetting:SendRetryIntervalMinutes"] = "1";
        builder.Services.AddHostedService<BrokerPlayActivityService>();
        builder.Services.AddHostedService<BrokerSenderService>();
        using var host = builder.Build();
        await host.StartAsync();

        await Task.Delay(TimeSpan.FromSeconds(70));

        // Checking the count first makes the next assertion cover both services; a completed
        // ExecuteTask would mean the loop ended on the failure.
        var services = host.Services.GetServices<IHostedService>().OfType<BackgroundService>().ToList();
        Assert.Equal(2, services.Count);
        Assert.All(services, a => Assert.False(a.ExecuteTask.IsCompleted));
        await host.StopAsync();
    }
}
