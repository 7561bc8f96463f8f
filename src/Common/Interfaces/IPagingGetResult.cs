namespace SharedKernel.Common.Interfaces
{
    /// <summary>
    /// Marks a paged answer such as PagingResultDto.
    /// </summary>
    public interface IPagingGetResult
    {
    }
}
