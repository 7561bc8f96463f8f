/*
 * One extension call registers the common services with mixed lifetimes. Paging providers and the
 * HTTP context accessor are transient, while RequestContext and ContextHttpClient get one instance
 * per scope.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using SharedKernel.Common.Interfaces;
using SharedKernel.Common.Objects;
using SharedKernel.Common.Services;

namespace SharedKernel.Common.DependencyInjection
{
    public static class Injection
    {
        public static void InjectRalnotiaSharedKernelCommonServices(this IServiceCollection serviceCollection)
        {
            // This is an open generic registration, so a request for IPagingProvider<T>, for any
            // T, yields a new PagingProvider<T>.
            serviceCollection.AddTransient(typeof(IPagingProvider<>), typeof(PagingProvider<>));
            serviceCollection.AddScoped<RequestContext, RequestContext>();
            serviceCollection.AddTransient<IHttpContextAccessor, HttpContextAccessor>();
            serviceCollection.AddHttpClient();
            serviceCollection.AddScoped<IContextHttpClient, ContextHttpClient>();
        }
    }
}
