namespace SharedKernel.Attributes;

/// <summary>
/// Names the queues an event is sent to; EventManagerService.AddAsync sends one message per queue.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class IntegratedEventQueueAttribute : Attribute
{
    public IntegratedEventQueueAttribute(params string[] integratedQueues)
    {
        IntegratedQueues = integratedQueues;
    }

    public string[] IntegratedQueues { get; }
}
