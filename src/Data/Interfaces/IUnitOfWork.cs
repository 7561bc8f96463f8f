/*
 * Commits pending changes asynchronously and is disposable.
 */
namespace SharedKernel.Data.Interfaces
{
    public interface IUnitOfWork : IDisposable
    {
        Task<int> SaveAsync(CancellationToken cancellationToken = default);
    }
}
