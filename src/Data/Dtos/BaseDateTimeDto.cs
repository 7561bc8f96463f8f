/*
 * Transfer shape carrying an entity's creation and last-update timestamps.
 */
using System;

namespace SharedKernel.Data.Dtos
{
    public class BaseDateTimeDto
    {
        public DateTime CreatedOn { get; set; }

        public DateTime UpdatedOn { get; set; }
    }
}
