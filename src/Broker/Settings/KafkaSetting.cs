/*
 * Kafka options with no defaults. The null! initializers only silence nullable warnings, and
 * Certificate is the only one that may stay null.
 */
namespace SharedKernel.Broker.Settings
{
    public class KafkaSetting
    {
        public string BootstrapServers { get; set; } = null!;
        public List<string> Topics { get; set; } = null!;
        public string UserName { get; set; } = null!;
        public string Password { get; set; } = null!;
        public string GroupId { get; set; } = null!;   
        public string? Certificate { get; set; }
    }
}
