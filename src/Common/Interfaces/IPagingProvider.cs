/*
 * Declares paging over a query by page size, skip and a draw string.
 */
using SharedKernel.Common.Objects;

namespace SharedKernel.Common.Interfaces
{
    public interface IPagingProvider<T>
    {
        Task<PagingResultDto<T>> Exeute(int pageSize, int skip, string draw, IQueryable<T> query);
    }
}
