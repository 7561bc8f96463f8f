/*
 * Builds the hosts the tests run on: configuration with the authentication settings, a
 * PostgreSQL-backed context exposed as IDbContext, and the library's service registrations, with
 * two small entities to store. Builder only configures the host, while Build also drops and
 * recreates the database. SetRequest sets the ambient HttpContext for code that reads it through
 * HttpContextAccessor.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SharedKernel.Common.DependencyInjection;
using SharedKernel.Data.DI;
using SharedKernel.Data.Interfaces;
using SharedKernel.Data.Models;
using SharedKernel.Data.Services;
using SharedKernel.Request;
using SharedKernel.Token.Interfaces;
using SharedKernel.Token.Services;

namespace SharedKernel.Tests;

/// <summary>
/// The caller's own context: the library's callers hand one in as IDbContext.
/// </summary>
public class TestDbContext(DbContextOptions<TestDbContext> options) : DbContext(options), IDbContext
{
    /// <summary>
    /// SaveAsync and Save pass IDbContext saves straight to EF Core's SaveChanges.
    /// </summary>
    public Task<int> SaveAsync(CancellationToken cancellationToken = default) => SaveChangesAsync(cancellationToken);

    public int Save() => SaveChanges();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // The library's ModelBuilder extensions add its own entities to this model, so
        // EnsureCreated builds their tables next to the test ones.
        modelBuilder.AddEventManager();
        modelBuilder.AddRefreshToken();
        modelBuilder.AddActivityTracker();
        // Audit rows need a table here, both for save-time auditing and for DataTests to query
        // Set<Audit>().
        modelBuilder.Entity<Audit>();
        modelBuilder.Entity<AuditedItem>();
        modelBuilder.Entity<PlainItem>();
    }
}

/// <summary>
/// IAuditable marks this entity for auditing on save; PlainItem lacks it, so saving one writes no
/// Audit row.
/// </summary>
public class AuditedItem : BaseEntity<string>, IAuditable
{
    public string Name { get; set; }
}

public class PlainItem : BaseEntity<string>
{
    public string Name { get; set; }
}

/// <summary>
/// Builds a host the way a service joins the library: its settings, its context and the
/// library's registrations, on a PostgreSQL database of the caller's naming.
/// </summary>
public static class TestHost
{
    public const string SecretKey = "shared-kernel-tests-secret-key-of-32-bytes-or-more";

    public static HostApplicationBuilder Builder(string database, Dictionary<string, string> settings = null, string environment = "Production")
    {
        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { EnvironmentName = environment });
        builder.Logging.ClearProviders();
        // Caller settings are appended after the three authentication keys.
        builder.Configuration.AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Authentication:Issuer"] = "shared-kernel-tests",
            ["Authentication:Audience"] = "shared-kernel-tests",
            ["Authentication:SecretKey"] = SecretKey,
        }.Concat(settings ?? new Dictionary<string, string>()));
        // Each database name gets its own database on the local PostgreSQL server, so test classes
        // don't share tables.
        builder.Services.AddDbContext<TestDbContext>(options =>
            options.UseNpgsql($"Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database={database}"));
        // IDbContext resolves to the same scoped TestDbContext, so library services and tests
        // within one scope share a change tracker.
        builder.Services.AddScoped<IDbContext>(provider => provider.GetRequiredService<TestDbContext>());
        builder.Services.InjectRalnotiaSharedKernelCommonServices();
        builder.Services.InjectRalnotiaSharedKernelDataServices();
        builder.Services.AddScoped<IClientRequestService, ClientRequestService>();
        builder.Services.AddScoped<ITokenService, TokenService>();
        return builder;
    }

    /// <summary>
    /// Builds the host on a freshly created database.
    /// </summary>
    public static IHost Build(HostApplicationBuilder builder)
    {
        var host = builder.Build();
        using var scope = host.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<TestDbContext>();
        // Dropping first removes rows and schema left by an earlier run, and EnsureCreated then
        // builds the current model without migrations.
        context.Database.EnsureDeleted();
        context.Database.EnsureCreated();
        return host;
    }

    /// <summary>
    /// Stands for the request a service is answering: its remote address and headers.
    /// </summary>
    public static void SetRequest(string ip, params (string Name, string Value)[] headers)
    {
        var httpContext = new DefaultHttpContext();
        httpContext.Connection.RemoteIpAddress = System.Net.IPAddress.Parse(ip);
        // Assigning by name replaces any earlier value for that header.
        foreach (var (name, value) in headers)
            httpContext.Request.Headers[name] = value;
        // HttpContextAccessor keeps its context in a static AsyncLocal, so setting it through a
        // new instance is seen by every accessor in the same async flow.
        new HttpContextAccessor().HttpContext = httpContext;
    }
}
