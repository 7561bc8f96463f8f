/*
 * Registers the data layer's unit of work, generic repositories and audit repository with
 * dependency injection, each scoped so that one instance serves a whole scope.
 */
using SharedKernel.Data.Interfaces;
using SharedKernel.Data.Services;
using Microsoft.Extensions.DependencyInjection;

namespace SharedKernel.Data.DI
{
    public static class Injection
    {
        public static void InjectRalnotiaSharedKernelDataServices(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddScoped(typeof(IUnitOfWork), typeof(UnitOfWork));
            // Open generic registrations: each closed IRepositoryBase<T> or IRepositoryBase<T,
            // TId> resolves to RepositoryBase closed over the same type arguments.
            serviceCollection.AddScoped(typeof(IRepositoryBase<>), typeof(RepositoryBase<>));
            serviceCollection.AddScoped(typeof(IRepositoryBase<,>), typeof(RepositoryBase<,>));
            serviceCollection.AddScoped(typeof(IRepositoryAudit), typeof(RepositoryAudit));
        }
    }
}
