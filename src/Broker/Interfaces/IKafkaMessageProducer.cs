namespace SharedKernel.Broker.Interfaces
{
    /// <summary>
    /// this interface implements some kafka features with some metodologies
    /// </summary>
    public interface IKafkaMessageProducer
    {
        /// <summary>
        /// Generic over the payload, so serialization is left to the implementation.
        /// </summary>
        void Produce<T>(string topic, T message);
        string Consume(string topic);
        /// <summary>
        /// Returns a file path, for Kafka clients that need certificates as files instead of
        /// in-memory strings.
        /// </summary>
        string WriteCertificateToTempFile(string certificate);
        void Close();
    }
}
