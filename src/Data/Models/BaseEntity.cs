/*
 * Base classes for stored entities: the plain one stamps creation and update times at construction
 * and carries a soft-delete flag, and the generic one also gets a fresh GUID-based Id.
 */
using System;
using SharedKernel.Common.Extenstions;

namespace SharedKernel.Data.Models
{
    public class BaseEntity
    {
        public BaseEntity()
        {
            CreatedOn = DateTimeExtention.UtcNow();
            UpdatedOn = DateTimeExtention.UtcNow();
        }

        public DateTime CreatedOn { get; set; }

        public DateTime UpdatedOn { get; set; }

        /// <summary>
        /// Repository lookups by Id filter out rows that have this set.
        /// </summary>
        public bool Deleted { get; set; }
    }


    public class BaseEntity<TId> : BaseEntity
    {
        public BaseEntity()
        {
            var id = Guid.NewGuid().ToString();
            // TId must be a type that Convert.ChangeType can produce from GUID text, such as
            // string; otherwise construction throws.
            Id = (TId)Convert.ChangeType(id, typeof(TId));
        }

        public TId Id { get; set; }
    }
}
