using SharedKernel.Broker.Services;

namespace SharedKernel.Broker.Interfaces
{
    /// <summary>
    /// incoming events will be handled with IHandler implementations
    /// </summary>
    public interface IHandler
    {
        /// <summary>
        /// Receives the raw message string; each handler does its own deserialization.
        /// </summary>
        Task ExecuteAsync(string message);
    }
}
