/*
 * Repository for entities with a typed Id; it adds lookup by Id on top of RepositoryBase<TModel>,
 * using its own DbSet for TModel taken from the injected context.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using SharedKernel.Common.Objects;
using SharedKernel.Data.Models;
using SharedKernel.Common.Extenstions;
using System.Threading;
using System.Threading.Tasks;
using SharedKernel.Data.Dtos;
using SharedKernel.Data.Interfaces;

namespace SharedKernel.Data.Services
{
    public class RepositoryBase<TModel, TId> : RepositoryBase<TModel>, IRepositoryBase<TModel, TId>
        where TModel : BaseEntity<TId>, new()
    {
        private readonly DbSet<TModel> _dbSet;

        public RepositoryBase(IDbContext dbContext) : base(dbContext)
        {
            _dbSet = dbContext.Set<TModel>();
        }

        public async Task<Result<TModel>> FindByIdAsync(TId id, CancellationToken cancellationToken = default)
        {
            // Soft-deleted rows are filtered out first, so a deleted entity with a matching Id
            // yields the failed Result instead of the model.
            var model = await _dbSet.Where(a => !a.Deleted)
                .FirstOrDefaultAsync(a => a.Id.Equals(id), cancellationToken);
            if (model == null)
                return Result.Fail<TModel>("یافت نشد");
            return Result.Ok(model);
        }
        
        public Result<TModel> FindById(TId id)
        {
            // Synchronous twin of FindByIdAsync, with the same filter and the same fixed failure
            // message.
            var model = _dbSet.Where(a => !a.Deleted).FirstOrDefault(a => a.Id.Equals(id));
            if (model == null)
                return Result.Fail<TModel>("یافت نشد");
            return Result.Ok(model);
        }
    }
}
