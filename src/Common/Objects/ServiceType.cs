/*
 * Media service kinds: Video at zero and Image at one.
 */
using System.ComponentModel.DataAnnotations;

namespace SharedKernel.Common.Objects
{
    public enum ServiceType
    {
        Video,
        Image
    }
}
