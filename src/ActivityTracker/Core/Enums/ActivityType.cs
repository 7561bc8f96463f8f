/*
 * Lists the kinds of user activity, each with a Persian display label.
 */
using System.ComponentModel.DataAnnotations;

namespace SharedKernel.ActivityTracker.Core.Enums
{
    /// <summary>
    /// Members take the values 0 to 8 in declaration order, so inserting or reordering one changes
    /// the numbers of the existing members.
    /// </summary>
    public enum ActivityType
    {
        [Display(Name = "پخش")]
        Play,
        [Display(Name = "توقف")]
        Pause,
        [Display(Name = "مورد پسند")]
        Like,
        [Display(Name = "ناپسند")]
        DisLike,
        [Display(Name = "نشانک")]
        Bookmark,
        [Display(Name = "اشتراک")]
        Share,
        [Display(Name = "صفحه ذائقه")]
        TastePage,
        [Display(Name = "نظر")]
        Comment,
        [Display(Name = "دیدن")]
        View,
    }
}
