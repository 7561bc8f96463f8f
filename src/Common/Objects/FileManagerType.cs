/*
 * Where a file comes from. Default, at zero, has no display label.
 */
using System.ComponentModel.DataAnnotations;

namespace SharedKernel.Common.Objects
{
    public enum FileManagerType
    {
        Default,
        [Display(Name = "مدیریت فایل")]
        FileManager,
        [Display(Name = "رایانه")]
        FromPc,
    }
}
