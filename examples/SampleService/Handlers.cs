using SharedKernel.Attributes;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Broker.Services;

namespace SampleService;

/// <summary>
/// Logs the activity batches that the library publishes to the event bus.
/// </summary>
public class UserActivityTrackedHandler(ILogger<UserActivityTrackedHandler> logger) : IHandler
{
    public Task ExecuteAsync(string message)
    {
        logger.LogInformation("UserActivityTrackedEvent received: {Message}", message);
        return Task.CompletedTask;
    }
}

/// <summary>
/// The service's own event, sent through the event manager to its own queue.
/// </summary>
[IntegratedEventQueue("sample-service")]
public class SampleEvent : IntegratedEventBase
{
    public string Text { get; set; }
}

public class SampleEventHandler(ILogger<SampleEventHandler> logger) : IHandler
{
    public Task ExecuteAsync(string message)
    {
        logger.LogInformation("SampleEvent received: {Message}", message);
        return Task.CompletedTask;
    }
}
