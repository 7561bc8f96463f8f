/*
 * ModelBuilder extensions that apply entity configurations for event tables, refresh tokens and
 * activity tracking, so a DbContext can opt into each feature while its model is built.
 */
using Microsoft.EntityFrameworkCore;
using SharedKernel.ActivityTracker.Core.Models;
using SharedKernel.Data.Configurations;
using SharedKernel.Data.Models;

namespace SharedKernel.Data.Services;
public static class DbContextExtensions
{
    public static void AddEventManager(this ModelBuilder modelBuilder)
    {
        // The event and event-log configurations are always applied together.
        modelBuilder.ApplyConfiguration(new IntegratedEventConfiguration());
        modelBuilder.ApplyConfiguration(new IntegratedEventLogConfiguration());
    }

    public static void AddRefreshToken(this ModelBuilder modelBuilder)
    {
        modelBuilder.ApplyConfiguration(new RefreshTokenConfiguration());
    }

    public static void AddActivityTracker(this ModelBuilder modelBuilder)
    {
        modelBuilder.ApplyConfiguration(new ActivityConfiguration());
    }
}
