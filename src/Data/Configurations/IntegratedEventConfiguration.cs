/*
 * EF Core mapping that makes Id the primary key of IntegratedEvent, the entity that owns a list of
 * IntegratedEventLog rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SharedKernel.Data.Models;

namespace SharedKernel.Data.Configurations
{
    public class IntegratedEventConfiguration : IEntityTypeConfiguration<IntegratedEvent>
    {
        public void Configure(EntityTypeBuilder<IntegratedEvent> builder)
        {
            builder.HasKey(e => new { e.Id });
        }
    }
}
