/*
 * Abstracts an EF Core context: typed sets, async and sync saving, and the change tracker for
 * inspecting pending changes.
 */
using Microsoft.EntityFrameworkCore;
namespace SharedKernel.Data.Interfaces
{
    public interface IDbContext : IDisposable
    {
        DbSet<T> Set<T>() where T : class;

        Task<int> SaveAsync(CancellationToken cancellationToken = default);
        int Save();
        Microsoft.EntityFrameworkCore.ChangeTracking.ChangeTracker ChangeTracker { get; }
    }
}
