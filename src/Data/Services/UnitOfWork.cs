/*
 * Wraps the database context to save changes, writing audit entries first when an audit repository
 * is present, and disposes the context when it is itself disposed.
 */
using System;
using SharedKernel.Data.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace SharedKernel.Data.Services
{
    public class UnitOfWork(IDbContext dbContext, IRepositoryAudit repositoryAudit) : IUnitOfWork
    {
        /// <summary>
        /// Builds a unit of work with no audit repository; the null-conditional call in SaveAsync
        /// then skips auditing.
        /// </summary>
        public UnitOfWork(IDbContext dbContext) : this(dbContext, null!)
        {
        }
        public async Task<int> SaveAsync(CancellationToken cancellationToken = default)
        {
            repositoryAudit?.AuditLog();
            return await dbContext.SaveAsync(cancellationToken);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Disposing the unit of work also disposes the injected context.
            if (disposing)
                dbContext.Dispose();
        }
    }
}
