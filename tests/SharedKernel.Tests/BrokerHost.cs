using System.Collections.Concurrent;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using RabbitMQ.Client;
using SharedKernel.ActivityTracker.Broker.DependencyInjection;
using SharedKernel.Attributes;
using SharedKernel.Broker;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Broker.Services;
using SharedKernel.Broker.Settings;

namespace SharedKernel.Tests;

/// <summary>
/// The registration lists of EventServices and EventManagerServices are static, so every test
/// that touches them runs in this one collection.
/// </summary>
[CollectionDefinition("Broker", DisableParallelization = true)]
public class BrokerCollection
{
}

[IntegratedEventQueue("sk-tests-unconsumed", BrokerHost.ReceiverQueue)]
public class TestIntegratedEvent : IntegratedEventBase
{
    public string Text { get; set; }
}

/// <summary>
/// The consuming service's handler; it keeps what it was given.
/// </summary>
public class TestIntegratedEventHandler : IHandler
{
    public static readonly ConcurrentQueue<string> Texts = new();

    public Task ExecuteAsync(string message)
    {
        Texts.Enqueue(System.Text.Json.JsonDocument.Parse(message).RootElement.GetProperty("Text").GetString());
        return Task.CompletedTask;
    }
}

/// <summary>
/// A service of the tests' own on the real RabbitMQ: its broker settings, the event manager and
/// the producers a host registers.
/// </summary>
public static class BrokerHost
{
    public const string SenderQueue = "sk-tests-sender";
    public const string ReceiverQueue = "sk-tests-receiver";
    public const string BusQueue = "sk-tests-bus";

    public static HostApplicationBuilder Builder(string database, string queue, Dictionary<string, string> settings = null)
    {
        var builder = TestHost.Builder(database, new Dictionary<string, string>
        {
            ["BrokerSetting:Host"] = "localhost",
            ["BrokerSetting:User"] = "guest",
            ["BrokerSetting:Pass"] = "guest",
            ["BrokerSetting:Exchange"] = "sk-tests-manager",
            ["BrokerSetting:Queue"] = queue,
            ["EventBusSetting:Host"] = "localhost",
            ["EventBusSetting:User"] = "guest",
            ["EventBusSetting:Pass"] = "guest",
            ["EventBusSetting:Exchange"] = "sk-tests-bus",
            ["EventBusSetting:QueueName"] = BusQueue,
            ["ActiviySetting:ActivityIntervalMinutes"] = "5",
        }.Concat(settings ?? new Dictionary<string, string>()).ToDictionary(a => a.Key, a => a.Value));
        builder.Services.Configure<BrokerSetting>(builder.Configuration.GetSection("BrokerSetting"));
        builder.Services.Configure<EventBusSetting>(builder.Configuration.GetSection("EventBusSetting"));
        builder.Services.Configure<SharedKernel.ActivityTracker.Broker.Settings.ActiviySetting>(builder.Configuration.GetSection("ActiviySetting"));
        builder.Services.InjectRalnotiaSharedKernelActivityBrokerServices();
        builder.Services.AddTransient<IMessageProducer, RabbitMQProducer>();
        builder.Services.AddTransient<IMessageManagerProducer, RabbitMQManagerProducer>();
        return builder;
    }

    /// <summary>
    /// Queues outlive a run; removing them first keeps an earlier run's messages out.
    /// </summary>
    public static void DeleteQueues(params string[] queues)
    {
        using var connection = new ConnectionFactory { HostName = "localhost", UserName = "guest", Password = "guest" }.CreateConnection();
        using var channel = connection.CreateModel();
        foreach (var queue in queues)
            channel.QueueDelete(queue);
    }

    public static async Task WaitUntil(Func<Task<bool>> condition)
    {
        for (var i = 0; i < 100 && !await condition(); i++)
            await Task.Delay(100);
        Assert.True(await condition(), "the condition was not met within 10 seconds");
    }
}
