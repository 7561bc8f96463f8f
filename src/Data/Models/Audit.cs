/*
 * Stored record of one entity change, mapped to the Audit table: who made it and when, request
 * details such as IP address and user agent, and the changes as text.
 */
using Microsoft.EntityFrameworkCore.ChangeTracking;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SharedKernel.Data.Models
{
    [Table("Audit")]
    public class Audit
    {
        /// <summary>
        /// The database assigns Id on insert, so a new record keeps zero until it is saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        public string? EntityName { get; set; }
        public string? ActionType { get; set; }
        public string? UserId { get; set; }
        public DateTime TimeStamp { get; set; }
        public string? EntityId { get; set; }
        public string? Changes { get; set; }
        public string? IpAddress { get; set; }

        public string? UserAgent { get; set; }

        public string? UrlReferrer { get; set; }

        public string? Host { get; set; }

        public string? Scheme { get; set; }

        public string? ClientType { get; set; }

        public string? Version { get; set; }

        public string? BaseAddress { get; set; }

        /// <summary>
        /// Not stored in the database; holds EF Core property entries in memory on the record.
        /// </summary>
        [NotMapped]
        public List<PropertyEntry>? TempProperties { get; set; }
    }

}
