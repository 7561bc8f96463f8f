/*
 * Runs the broker layer against a real RabbitMQ server and test databases. The first test uses the
 * simple bus: IMessageProducer publishes, and EventWorker hands each message to the handler
 * registered for its type, logging a handler failure as an error. The other tests use
 * IEventManagerService and EventManagerWorker. There each event is stored as an IntegratedEvent
 * with a log row per step: Sent, Received, AcknowledgeSent, AcknowledgeReceived or
 * DuplicateReceived. Sending, acknowledging, duplicate detection, retry and the statistics webhook
 * are all checked by reading those rows back.
 */
using System.Collections.Concurrent;
using System.Net;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Testing;
using SharedKernel.Broker;
using SharedKernel.Broker.Enums;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Common.Extenstions;
using SharedKernel.Data.Models;

namespace SharedKernel.Tests;

public class BusPing
{
    public string Text { get; set; }
}

public class BusPingHandler : IHandler
{
    /// <summary>
    /// Static and concurrent: the worker fills it on its own thread while the test polls it.
    /// </summary>
    public static readonly ConcurrentQueue<string> Messages = new();

    public Task ExecuteAsync(string message)
    {
        Messages.Enqueue(message);
        return Task.CompletedTask;
    }
}

public class BusFailure
{
}

/// <summary>
/// Fails after an await; it notes when it has run and when its scope disposes it.
/// </summary>
public class BusFailureHandler : IHandler, IDisposable
{
    public static readonly ConcurrentQueue<string> Steps = new();

    /// <summary>
    /// The delay puts the failure after an await, so the test can see whether disposal waits for
    /// the task to finish.
    /// </summary>
    public async Task ExecuteAsync(string message)
    {
        await Task.Delay(100);
        Steps.Enqueue("handled");
        throw new InvalidOperationException("bus failure handler failed");
    }

    /// <summary>
    /// Recorded so the test can check that disposal comes after handling.
    /// </summary>
    public void Dispose() => Steps.Enqueue("disposed");
}

[Collection("Broker")]
public class BrokerTests
{
    /// <summary>
    /// A new scope and AsNoTracking on every call make each read, including each WaitUntil poll, go
    /// to the database instead of returning cached entities.
    /// </summary>
    private static async Task<List<IntegratedEvent>> EventsAsync(IHost host)
    {
        using var scope = host.Services.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<TestDbContext>().Set<IntegratedEvent>()
            .Include(a => a.IntegratedEventLogs).AsNoTracking().ToListAsync();
    }

    /// <summary>
    /// Sorted by CreatedOn so log types compare in the order they were written.
    /// </summary>
    private static List<IntegratedEventLogType> Logs(IntegratedEvent integratedEvent) =>
        integratedEvent.IntegratedEventLogs.OrderBy(a => a.CreatedOn).Select(a => a.IntegratedEventLogType).ToList();

    /// <summary>
    /// A fresh scope so scoped services can be resolved outside a request.
    /// </summary>
    private static T Get<T>(IHost host) => host.Services.CreateScope().ServiceProvider.GetRequiredService<T>();

    [Fact]
    public async Task PublishedEventReachesItsHandlerThroughEventWorker()
    {
        BrokerHost.DeleteQueues(BrokerHost.BusQueue);
        var builder = BrokerHost.Builder("sharedkernel_broker_bus", BrokerHost.SenderQueue);
        EventServices.Add<BusPing, BusPingHandler>(builder.Services);
        EventServices.Add<BusFailure, BusFailureHandler>(builder.Services);
        builder.Services.AddHostedService<EventWorker>();
        // Fake logging keeps entries in memory so the test can find the error logged for the
        // failing handler.
        builder.Logging.AddFakeLogging();
        using var host = builder.Build();
        await host.StartAsync();

        Get<IMessageProducer>(host).Publish(new BusPing { Text = "ping-by-type" });
        Get<IMessageProducer>(host).Publish(new BusFailure());

        await BrokerHost.WaitUntil(() => Task.FromResult(BusPingHandler.Messages.Any(a => a.Contains("ping-by-type"))));
        // Two steps means the handler ran and was then disposed, and they must come in that order.
        await BrokerHost.WaitUntil(() => Task.FromResult(BusFailureHandler.Steps.Count == 2));
        Assert.Equal(new[] { "handled", "disposed" }, BusFailureHandler.Steps);
        Assert.Contains(host.Services.GetFakeLogCollector().GetSnapshot(), a => a.Level == LogLevel.Error && a.Message.Contains("bus failure handler failed"));
        await host.StopAsync();
    }

    [Fact]
    public async Task SentEventIsReceivedOnceAcknowledgedAndRecordedOnBothSides()
    {
        BrokerHost.DeleteQueues(BrokerHost.SenderQueue, BrokerHost.ReceiverQueue);
        EventManagerServices.AddSender<TestIntegratedEvent>();
        var senderBuilder = BrokerHost.Builder("sharedkernel_broker_sender", BrokerHost.SenderQueue);
        senderBuilder.Services.AddHostedService<EventManagerWorker>();
        var receiverBuilder = BrokerHost.Builder("sharedkernel_broker_receiver", BrokerHost.ReceiverQueue);
        EventManagerServices.AddConsumer<TestIntegratedEvent, TestIntegratedEventHandler>(receiverBuilder.Services);
        receiverBuilder.Services.AddHostedService<EventManagerWorker>();
        using var sender = TestHost.Build(senderBuilder);
        using var receiver = TestHost.Build(receiverBuilder);
        await sender.StartAsync();
        await receiver.StartAsync();

        await Get<IEventManagerService>(sender).AddAsync(new TestIntegratedEvent { Text = "reliable" });

        var sent = await EventsAsync(sender);
        // The IntegratedEventQueue attribute names two queues, so one row is stored per queue.
        // Each routing key is the queue name plus the lower-cased type name. No consumer is
        // registered for the unconsumed queue.
        Assert.Equal(new[] { "sk-tests-receiver-testintegratedevent", "sk-tests-unconsumed-testintegratedevent" },
            sent.Select(a => a.RoutingKey).OrderBy(a => a));
        Assert.All(sent, a => Assert.Equal(IntegratedEventLogType.Sent, Assert.Single(a.IntegratedEventLogs).IntegratedEventLogType));
        var delivered = sent.Single(a => a.RoutingKey.StartsWith(BrokerHost.ReceiverQueue));
        // The message carries the row's id, and the receiver stores its row under the same id, as
        // checked below.
        Assert.Equal(delivered.Id, delivered.Message.Deserialize<TestIntegratedEvent>().GetId());

        // Polls the sender's database until the acknowledgement for the delivered event is logged
        // there.
        await BrokerHost.WaitUntil(async () => (await EventsAsync(sender)).Single(a => a.Id == delivered.Id)
            .IntegratedEventLogs.Any(a => a.IntegratedEventLogType == IntegratedEventLogType.AcknowledgeReceived));
        var received = Assert.Single(await EventsAsync(receiver));
        Assert.Equal(delivered.Id, received.Id);
        Assert.Equal(new[] { IntegratedEventLogType.Received, IntegratedEventLogType.AcknowledgeSent }, Logs(received));
        Assert.Single(TestIntegratedEventHandler.Texts, "reliable");
        await sender.StopAsync();
        await receiver.StopAsync();
    }

    [Fact]
    public async Task RepeatedDeliveryIsLoggedAsDuplicateAndNotHandledAgain()
    {
        BrokerHost.DeleteQueues(BrokerHost.ReceiverQueue);
        var builder = BrokerHost.Builder("sharedkernel_broker_duplicate", BrokerHost.ReceiverQueue);
        EventManagerServices.AddConsumer<TestIntegratedEvent, TestIntegratedEventHandler>(builder.Services);
        builder.Services.AddHostedService<EventManagerWorker>();
        using var host = TestHost.Build(builder);
        await host.StartAsync();
        var integratedEvent = new TestIntegratedEvent { Text = "twice" };
        // A fixed id makes both deliveries the same event. The acknowledgement goes to a key
        // nothing listens on, since only the receiver's log matters here.
        integratedEvent.SetId(Guid.NewGuid().ToString());
        integratedEvent.SetAcknowledgeRoutingKey("sk-tests-nobody-testintegratedevent-ack");
        var producer = Get<IMessageManagerProducer>(host);

        producer.PublishString("sk-tests-receiver-testintegratedevent", integratedEvent.Serilize(true));
        // Waiting for Received and AcknowledgeSent before sending again keeps the two deliveries
        // apart.
        await BrokerHost.WaitUntil(async () => (await EventsAsync(host)).Any(a => a.IntegratedEventLogs.Count == 2));
        producer.PublishString("sk-tests-receiver-testintegratedevent", integratedEvent.Serilize(true));
        await BrokerHost.WaitUntil(async () => (await EventsAsync(host)).Any(a => a.IntegratedEventLogs.Count == 3));

        var received = Assert.Single(await EventsAsync(host));
        Assert.Equal(new[] { IntegratedEventLogType.Received, IntegratedEventLogType.AcknowledgeSent, IntegratedEventLogType.DuplicateReceived }, Logs(received));
        Assert.Single(TestIntegratedEventHandler.Texts, "twice");
        await host.StopAsync();
    }

    [Fact]
    public async Task RetryResendsOnlyEventsWhoseSingleLogIsSent()
    {
        BrokerHost.DeleteQueues(BrokerHost.ReceiverQueue);
        // The host is never started, so no worker runs and RetryAsync is called directly.
        using var host = TestHost.Build(BrokerHost.Builder("sharedkernel_broker_retry", BrokerHost.SenderQueue));
        var context = Get<TestDbContext>(host);
        // Three cases are covered: only Sent, Sent then AcknowledgeReceived, and only Received.
        // The acknowledgement for unknown-id adds a fourth row whose single log is
        // AcknowledgeReceived.
        var single = new IntegratedEvent { RoutingKey = "sk-tests-unconsumed-retry", Message = "{}" };
        single.IntegratedEventLogs.Add(new IntegratedEventLog { IntegratedEventLogType = IntegratedEventLogType.Sent });
        var acknowledged = new IntegratedEvent { RoutingKey = "sk-tests-unconsumed-retry", Message = "{}" };
        acknowledged.IntegratedEventLogs.Add(new IntegratedEventLog { IntegratedEventLogType = IntegratedEventLogType.Sent });
        acknowledged.IntegratedEventLogs.Add(new IntegratedEventLog { IntegratedEventLogType = IntegratedEventLogType.AcknowledgeReceived });
        var received = new IntegratedEvent { RoutingKey = "sk-tests-unconsumed-retry", Message = "{}" };
        received.IntegratedEventLogs.Add(new IntegratedEventLog { IntegratedEventLogType = IntegratedEventLogType.Received });
        context.AddRange(single, acknowledged, received);
        await context.SaveChangesAsync();
        await Get<IEventManagerService>(host).AcknowledgeRecievedAsync("unknown-id");

        await Get<IEventManagerService>(host).RetryAsync();

        var events = await EventsAsync(host);
        // Only the row whose single log is Sent gets a second Sent; the other rows keep their
        // logs.
        Assert.Equal(new[] { IntegratedEventLogType.Sent, IntegratedEventLogType.Sent }, Logs(events.Single(a => a.Id == single.Id)));
        Assert.Equal(2, events.Single(a => a.Id == acknowledged.Id).IntegratedEventLogs.Count);
        Assert.Equal(new[] { IntegratedEventLogType.Received }, Logs(events.Single(a => a.Id == received.Id)));
        Assert.Equal(new[] { IntegratedEventLogType.AcknowledgeReceived }, Logs(events.Single(a => a.Id == "unknown-id")));
    }

    [Fact]
    public async Task AcknowledgementForAnUnknownIdIsStillRecorded()
    {
        using var host = TestHost.Build(BrokerHost.Builder("sharedkernel_broker_unknown", BrokerHost.SenderQueue));

        // An id with no stored event still gets a row with that id and one AcknowledgeReceived
        // log.
        await Get<IEventManagerService>(host).AcknowledgeRecievedAsync("unknown-id");

        var recorded = Assert.Single(await EventsAsync(host));
        Assert.Equal(("unknown-id", IntegratedEventLogType.AcknowledgeReceived), (recorded.Id, Assert.Single(recorded.IntegratedEventLogs).IntegratedEventLogType));
    }

    [Fact]
    public async Task StatisticsPostsTheCountsToTheWebhookAndNothingWhenTurnedOff()
    {
        using var listener = new HttpListener();
        var port = new Random().Next(20000, 40000);
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        // Listening starts before any call, so the POST is caught whenever it comes.
        var posted = listener.GetContextAsync();
        using var host = TestHost.Build(BrokerHost.Builder("sharedkernel_broker_statistics", BrokerHost.SenderQueue, new Dictionary<string, string>
        {
            ["BrokerSetting:StatisticsIntervalMinutes"] = "15",
            ["BrokerSetting:StatisticsWebhookUrl"] = $"http://127.0.0.1:{port}/hook",
        }));
        // A second host on the same database, with the interval at 0; its call must post nothing.
        using var offHost = BrokerHost.Builder("sharedkernel_broker_statistics", BrokerHost.SenderQueue, new Dictionary<string, string>
        {
            ["BrokerSetting:StatisticsIntervalMinutes"] = "0",
            ["BrokerSetting:StatisticsWebhookUrl"] = $"http://127.0.0.1:{port}/hook",
        }).Build();
        var context = Get<TestDbContext>(host);
        // One event has Sent and AcknowledgeReceived and one has only Sent. That gives Successfull
        // Sent : 1 and lists the second event by id.
        var acknowledged = new IntegratedEvent { RoutingKey = "a" };
        acknowledged.IntegratedEventLogs.Add(new IntegratedEventLog { IntegratedEventLogType = IntegratedEventLogType.Sent });
        acknowledged.IntegratedEventLogs.Add(new IntegratedEventLog { IntegratedEventLogType = IntegratedEventLogType.AcknowledgeReceived });
        var unacknowledged = new IntegratedEvent { RoutingKey = "b" };
        unacknowledged.IntegratedEventLogs.Add(new IntegratedEventLog { IntegratedEventLogType = IntegratedEventLogType.Sent });
        context.AddRange(acknowledged, unacknowledged);
        await context.SaveChangesAsync();

        await Get<IEventManagerService>(offHost).StatisticsAsync();
        Assert.False(posted.IsCompleted);
        // Not awaited yet, because the call waits for the listener's answer. The request is read
        // and the response closed before the call is awaited.
        var statistics = Get<IEventManagerService>(host).StatisticsAsync();
        var request = await posted;
        var body = await new StreamReader(request.Request.InputStream).ReadToEndAsync();
        request.Response.Close();
        await statistics;

        var log = System.Text.Json.JsonDocument.Parse(body).RootElement.GetProperty("log").GetString();
        // The log names this host's queue, lists the unacknowledged event, and counts one
        // acknowledged send and no received events.
        Assert.Contains("Queue : sk-tests-sender", log);
        Assert.Contains($"Id : {unacknowledged.Id} - SentCount is 1 and AcknowledgeReceivedCount is not 1", log);
        Assert.Contains("Successfull Sent : 1", log);
        Assert.Contains("Successfull Receive : 0", log);
    }
}
