/*
 * Outcome codes. NotFound is zero, so an unset status reads as NotFound.
 */
namespace SharedKernel.Common.Objects
{
    public enum OutputStatus
    {
        NotFound,
        BadRequest,
        Unauthorized,
        Exception,
        Ok
    }
}
