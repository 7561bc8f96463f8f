/*
 * EF Core mapping for IntegratedEventLog: Id is the primary key, and the log type enum is stored
 * as its member name rather than as a number.
 */
using System;
using SharedKernel.Broker.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SharedKernel.Data.Models;

namespace SharedKernel.Data.Configurations
{
    public class IntegratedEventLogConfiguration : IEntityTypeConfiguration<IntegratedEventLog>
    {
        public void Configure(EntityTypeBuilder<IntegratedEventLog> builder)
        {
            builder.HasKey(e => new { e.Id });

            // Reading a row back uses Enum.Parse, so stored text that names no member of
            // IntegratedEventLogType throws when the row is loaded.
            builder.Property(e => e.IntegratedEventLogType)
                   .HasConversion(x => x.ToString(), x => (IntegratedEventLogType)Enum.Parse(typeof(IntegratedEventLogType), x));
        }
    }
}
