/*
 * Marks how an integrated event was logged: sent, received, acknowledged or duplicate.
 */
namespace SharedKernel.Broker.Enums
{
    public enum IntegratedEventLogType
    {
        Sent,
        Received,
        AcknowledgeReceived,
        AcknowledgeSent,
        DuplicateReceived
    }
}
