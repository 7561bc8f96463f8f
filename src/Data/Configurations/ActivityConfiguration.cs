/*
 * EF Core mapping for Activity that makes its Id property the sole primary key; the one-member
 * anonymous type gives a simple key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SharedKernel.ActivityTracker.Core.Models;

namespace SharedKernel.Data.Configurations
{
    public class ActivityConfiguration : IEntityTypeConfiguration<Activity>
    {
        public void Configure(EntityTypeBuilder<Activity> builder)
        {
            builder.HasKey(e => new { e.Id});
        }
    }
}
