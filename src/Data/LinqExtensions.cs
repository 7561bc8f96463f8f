/*
 * Applies the predicate only when condition is true and otherwise returns the query unchanged,
 * which keeps optional filters chainable.
 */
using System.Linq.Expressions;

namespace SharedKernel.Data;

public static class LinqExtensions
{
    public static IQueryable<TSource> WhereIf<TSource>(this IQueryable<TSource> source, bool condition, Expression<Func<TSource, bool>> predicate)
    {
        return condition ? source.Where(predicate) : source;
    }
}
