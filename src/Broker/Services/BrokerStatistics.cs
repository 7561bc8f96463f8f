/*
 * Plain data holders: a log text, and two sets of integer counters for received and sent messages.
 * None of them has behaviour or checks of its own.
 */
namespace SharedKernel.Broker.Services
{
    public class BrokerStatisticsInfo
    {
        public string Log { get; set; }
    }

    public class BrokerStatisticsRecieve
    {
        public int ReceivedCount { get; set; }
        public int AcknowledgeSentCount { get; set; }
        public int Count { get; set; }


    }

    public class BrokerStatisticsSent
    {
        public int SentCount { get; set; }
        public int AcknowledgeReceivedCount { get; set; }
        public int Count { get; set; }
    }
}
