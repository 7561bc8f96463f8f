/*
 * Declares generic repository operations: lookups by an int, long or Guid key, listing with
 * optional paging, adding, updating and deleting one model or a batch, and a queryable with an all
 * flag that defaults to false.
 */
using SharedKernel.Common.Services;

namespace SharedKernel.Data.Interfaces;

public interface IRepositoryBase<TModel>
{
    Task<TModel> FindAsync(int id);
    Task<TModel> FindAsync(long id);

    Task<TModel> FindAsync(Guid id);

    TModel Find(int id);
    TModel Find(long id);

    TModel Find(Guid id);


    void Add(TModel entity);
    Task<List<TModel>> GetAllAsync(CancellationToken cancellationToken = default);
    List<TModel> GetAll();
    Task<PagedList<TModel>> GetAllAsync(int pageNumber, int pageSize, CancellationToken cancellationToken = default);
    PagedList<TModel> GetAll(int pageNumber, int pageSize);
    void AddRange(List<TModel> models);
    void Delete(TModel model);
    void DeleteRange(List<TModel> models);
    void Update(TModel model);
    void UpdateRange(List<TModel> models);
    IQueryable<TModel> Query(bool all = false);
}
/// <summary>
/// The two-parameter form adds lookups by a TId key that return a Result wrapping the model instead
/// of the bare model.
/// </summary>
public interface IRepositoryBase<TModel, TId> : IRepositoryBase<TModel>
{
    Task<Common.Objects.Result<TModel>> FindByIdAsync(TId id, CancellationToken cancellationToken = default);
    Common.Objects.Result<TModel> FindById(TId id);
}
