/*
 * Each file kind carries its allowed extensions and a size attribute: 5 for images and 20 for
 * APKs.
 */
using System.ComponentModel.DataAnnotations;

namespace SharedKernel.Common.Objects
{
    public enum FileType
    {
        [FleTypeExtensions(new[] { ".jpeg", ".jpg", ".png" })]
        [FizeSize(5)]
        Image,
        [FleTypeExtensions(new[] { ".apk" })]
        [FizeSize(20)]
        Apk
    }
}
