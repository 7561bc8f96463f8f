using System;
using SharedKernel.Common.Extenstions;

namespace SharedKernel.Data.Models
{
    public class BaseEntity
    {
        public BaseEntity()
        {
            // Both stamps start at the same construction time. Later edits must set UpdatedOn
            // explicitly.
            CreatedOn = DateTimeExtention.UtcNow();
            UpdatedOn = DateTimeExtention.UtcNow();
        }

        public DateTime CreatedOn { get; set; }

        public DateTime UpdatedOn { get; set; }

        public bool Deleted { get; set; }
    }


    public class BaseEntity<Type> : BaseEntity
    {
        public BaseEntity()
        {
            // Each new instance gets a fresh GUID string, converted to the Id type, before any
            // caller assigns Id.
            var id = Guid.NewGuid().ToString();
            Id = (Type)Convert.ChangeType(id, typeof(Type));
        }

        public Type Id { get; set; }
    }
}
