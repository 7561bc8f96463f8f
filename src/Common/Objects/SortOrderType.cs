/*
 * Sort direction with Persian labels. Ascending is the default.
 */
using System.ComponentModel.DataAnnotations;

namespace SharedKernel.Common.Objects
{
    public enum SortOrderType
    {
        [Display(Name = "صعودی")]
        Ascending,
        [Display(Name = "نزولی")]
        Descending
    }
}
