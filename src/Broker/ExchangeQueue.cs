/*
 * A plain pair of an exchange name and a queue name, with no behaviour of its own.
 */
namespace SharedKernel.Broker
{
    public class ExchangeQueue
    {
        public string Exchange { get; set; }
        public string Queue { get; set; }
    }
}
