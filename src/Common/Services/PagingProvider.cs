using System.Globalization;
using Microsoft.EntityFrameworkCore;
using SharedKernel.Common.Interfaces;
using SharedKernel.Common.Objects;

namespace SharedKernel.Common.Services
{
    public class PagingProvider<T> : IPagingProvider<T>
    {
        /// <summary>
        /// Answers the rows from skip to skip + pageSize, with both record counts set to the count
        /// of the whole query.
        /// </summary>
        public async Task<PagingResultDto<T>> Exeute(int pageSize, int skip, string draw, IQueryable<T> query)
        {
            var count = await query.CountAsync();

            return new PagingResultDto<T>
            {
                Data = await query.Skip(skip).Take(pageSize).ToListAsync(),
                draw = Convert.ToDouble(draw, CultureInfo.InvariantCulture),
                recordsTotal = count,
                recordsFiltered = count,
                Success = true
            };
        }
    }
}
