/*
 * Implements the library's IDbContext on EF Core. SaveAsync and Save pass straight through to
 * SaveChanges. The model gets the event manager, refresh token and activity tracker entities
 * through the library's extensions.
 */
using Microsoft.EntityFrameworkCore;
using SharedKernel.Data.Interfaces;
using SharedKernel.Data.Models;
using SharedKernel.Data.Services;

namespace SampleService;

/// <summary>
/// The service's own context, handed to the library as IDbContext.
/// </summary>
public class SampleDbContext(DbContextOptions<SampleDbContext> options) : DbContext(options), IDbContext
{
    public Task<int> SaveAsync(CancellationToken cancellationToken = default) => SaveChangesAsync(cancellationToken);

    public int Save() => SaveChanges();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.AddEventManager();
        modelBuilder.AddRefreshToken();
        modelBuilder.AddActivityTracker();
        // Audit is added directly as an entity, not through an extension.
        modelBuilder.Entity<Audit>();
    }
}
