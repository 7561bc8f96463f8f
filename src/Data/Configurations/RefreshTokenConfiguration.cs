/*
 * Makes the long Key property the primary key of RefreshToken through the fluent API, matching the
 * [Key] attribute on the model.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SharedKernel.Data.Models;

namespace SharedKernel.Data.Configurations
{
    public class RefreshTokenConfiguration : IEntityTypeConfiguration<RefreshToken>
    {
        public void Configure(EntityTypeBuilder<RefreshToken> builder)
        {
            builder.HasKey(e => new { e.Key });
        }
    }
}
