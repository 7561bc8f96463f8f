/*
 * A List holding one page of a query, built by skipping the earlier pages and taking pageSize
 * rows. The total count is not kept.
 */
using Microsoft.EntityFrameworkCore;

namespace SharedKernel.Common.Services
{
    /// <summary>
    /// One page of a query; page numbers start at 1.
    /// </summary>
    public class PagedList<T> : List<T>
    {
        public PagedList(IEnumerable<T> items) : base(items)
        {
        }

        public static PagedList<T> ToPagedList(IQueryable<T> source, int pageNumber, int pageSize)
        {
            // pageNumber 3 and pageSize 10 skip 20 rows and take rows 21 to 30.
            return new PagedList<T>(source.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList());
        }

        public static async Task<PagedList<T>> ToPagedListAsync(IQueryable<T> source, int pageNumber, int pageSize, CancellationToken cancellationToken)
        {
            // Same as ToPagedList, but the query runs through EF Core's ToListAsync and can be
            // cancelled.
            return new PagedList<T>(await source.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToListAsync(cancellationToken));
        }
    }
}
