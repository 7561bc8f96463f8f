/*
 * Generic repository over one DbSet that soft-deletes. Delete marks Deleted and updates the row
 * instead of removing it, and the list and query methods hide rows with Deleted set. No method
 * here saves, so changes stay pending until the context is saved.
 */
using Microsoft.EntityFrameworkCore;
using SharedKernel.Common.Extenstions;
using SharedKernel.Common.Services;
using SharedKernel.Data.Interfaces;
using SharedKernel.Data.Models;

namespace SharedKernel.Data.Services
{
    public class RepositoryBase<TModel> : IRepositoryBase<TModel> where TModel : BaseEntity, new()
    {
        private readonly DbSet<TModel> _dbSet;

        public RepositoryBase(IDbContext dbContext)
        {
            _dbSet = dbContext.Set<TModel>();
        }

        /// <summary>
        /// Find checks tracked entities first and then queries the database. It returns null when
        /// nothing matches, does not filter deleted rows, and the overload used must match the
        /// key's type.
        /// </summary>
        public async Task<TModel> FindAsync(int id)
        {
            return await _dbSet.FindAsync(id);
        }

        public async Task<TModel> FindAsync(long id)
        {
            return await _dbSet.FindAsync(id);
        }

        public async Task<TModel> FindAsync(Guid id)
        {
            return await _dbSet.FindAsync(id);
        }

        public TModel Find(int id)
        {
            return _dbSet.Find(id);
        }

        public TModel Find(long id)
        {
            return _dbSet.Find(id);
        }

        public TModel Find(Guid id)
        {
            return _dbSet.Find(id);
        }

        public void Add(TModel entity)
        {
            _dbSet.Add(entity);
        }

        public void AddRange(List<TModel> models)
        {
            _dbSet.AddRange(models);
        }

        public void Delete(TModel model)
        {
            // Update marks every property modified, so the whole row is written; UpdatedOn is not
            // changed here.
            model.Deleted = true;
            _dbSet.Update(model);
        }

        public void DeleteRange(List<TModel> models)
        {
            models.ForEach(model => model.Deleted = true);
            _dbSet.UpdateRange(models);
        }

        public List<TModel> GetAll()
        {
            return _dbSet.Where(a => a.Deleted == false).ToList();
        }

        /// <summary>
        /// pageNumber and pageSize go straight to PagedList, applied over the non-deleted rows.
        /// </summary>
        public PagedList<TModel> GetAll(int pageNumber, int pageSize)
        {
            return PagedList<TModel>.ToPagedList(_dbSet.Where(a => a.Deleted == false),
                pageNumber,
                pageSize);
        }

        public async Task<List<TModel>> GetAllAsync(CancellationToken cancellationToken = default)
        {
            return await _dbSet.Where(a => a.Deleted == false).ToListAsync(cancellationToken);
        }

        public async Task<PagedList<TModel>> GetAllAsync(int pageNumber, int pageSize, CancellationToken cancellationToken = default)
        {
            return await PagedList<TModel>.ToPagedListAsync(_dbSet.Where(a => a.Deleted == false),
                pageNumber,
                pageSize,
                cancellationToken);
        }

        /// <summary>
        /// all = true includes soft-deleted rows; the result is still an unexecuted query that can
        /// be filtered further.
        /// </summary>
        public IQueryable<TModel> Query(bool all = false)
        {
            return all ? _dbSet : _dbSet.Where(a => a.Deleted == false);
        }

        public void Update(TModel model)
        {
            // Add sets no timestamp; only Update and UpdateRange stamp UpdatedOn.
            model.UpdatedOn = DateTimeExtention.UtcNow();
            _dbSet.Update(model);
        }

        public void UpdateRange(List<TModel> models)
        {
            // ToList forces the Select to run, which sets UpdatedOn on each model. Each model gets
            // its own UtcNow call, so the stamps can differ slightly.
            models.Select(x => { x.UpdatedOn = DateTimeExtention.UtcNow(); return x; }).ToList();
            _dbSet.UpdateRange(models);
        }
    }
}
