/*
 * Runs repositories, the unit of work, the paging provider and save-time auditing against a real
 * PostgreSQL database. xUnit makes a new instance for each test, so each test gets a host whose
 * database was dropped and recreated, and it starts with empty tables. All services come from one
 * scope, so the repositories, the unit of work and the context share one scoped DbContext.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using SharedKernel.Common.Interfaces;
using SharedKernel.Common.Objects;
using SharedKernel.Data.Interfaces;
using SharedKernel.Data.Models;
using SharedKernel.Token.Interfaces;

namespace SharedKernel.Tests;

public class DataTests : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor, so the database is reset before the scope is
    /// opened.
    /// </summary>
    private readonly IHost _host = TestHost.Build(TestHost.Builder("sharedkernel_data"));
    private readonly IServiceScope _scope;

    public DataTests()
    {
        _scope = _host.Services.CreateScope();
    }

    private T Get<T>() => _scope.ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// Names run item1 to itemN, and later tests order and match on these names.
    /// </summary>
    private async Task<List<PlainItem>> SeedAsync(int count)
    {
        var items = Enumerable.Range(1, count).Select(i => new PlainItem { Name = "item" + i }).ToList();
        Get<IRepositoryBase<PlainItem>>().AddRange(items);
        await Get<IUnitOfWork>().SaveAsync();
        return items;
    }

    [Fact]
    public async Task SoftDeleteHidesRowFromListsAndFindById()
    {
        var items = await SeedAsync(4);
        var repository = Get<IRepositoryBase<PlainItem, string>>();
        // Query(all: true) still counts four rows, which shows that Delete and DeleteRange mark
        // rows as deleted and don't remove them.
        repository.Delete(items[0]);
        repository.DeleteRange(new List<PlainItem> { items[3] });
        await Get<IUnitOfWork>().SaveAsync();

        Assert.Equal(2, (await repository.GetAllAsync()).Count);
        Assert.Equal(2, repository.Query().Count());
        Assert.Equal(4, repository.Query(all: true).Count());

        // A soft-deleted id and an unknown id fail alike, both with NOT_FOUND.
        var deleted = await repository.FindByIdAsync(items[0].Id);
        var unknown = await repository.FindByIdAsync(Guid.NewGuid().ToString());
        Assert.False(deleted.Success);
        Assert.Equal(ErrorMessages.NOT_FOUND, deleted.Message);
        Assert.False(unknown.Success);
        Assert.Equal(ErrorMessages.NOT_FOUND, unknown.Message);
        Assert.Equal("item2", (await repository.FindByIdAsync(items[1].Id)).Data.Name);
        Assert.Equal("item3", repository.FindById(items[2].Id).Data.Name);
    }

    [Fact]
    public async Task PagedGetAllReturnsThatPage()
    {
        await SeedAsync(5);
        var repository = Get<IRepositoryBase<PlainItem>>();

        // With five rows and a page size of 2, page 2 holds two rows and page 3 the one left, and
        // the two pages share none.
        var page = await repository.GetAllAsync(2, 2);
        var last = repository.GetAll(3, 2);

        Assert.Equal(2, page.Count);
        Assert.Single(last);
        Assert.Empty(page.Intersect(last));
    }

    [Fact]
    public async Task PagingProviderAnswersTheWindowAndTheCounts()
    {
        await SeedAsync(5);
        var query = Get<IRepositoryBase<PlainItem>>().Query().OrderBy(a => a.Name);

        // Over item1 to item5 ordered by name, the window after the first three rows is item4 and
        // item5; the draw text "7" comes back as 7, and both counts are 5 since nothing is
        // filtered.
        var result = await Get<IPagingProvider<PlainItem>>().Exeute(2, 3, "7", query);

        Assert.True(result.Success);
        Assert.Equal(new[] { "item4", "item5" }, result.Data.Select(a => a.Name));
        Assert.Equal(5, result.recordsTotal);
        Assert.Equal(5, result.recordsFiltered);
        Assert.Equal(7, result.draw);
    }

    [Fact]
    public async Task SaveAuditsAuditableEntitiesWithTheTokenUserAndRequest()
    {
        var token = Get<ITokenService>().Generate("user-42");
        // The audit takes the user id from the bearer token, the IP from the connection and the
        // client type from the ClientType header.
        TestHost.SetRequest("10.1.2.3", ("Authorization", "Bearer " + token), ("ClientType", "Tv"));

        var audited = new AuditedItem { Name = "audited" };
        Get<IRepositoryBase<AuditedItem>>().Add(audited);
        // PlainItem is not IAuditable, so this save writes exactly one Audit row.
        Get<IRepositoryBase<PlainItem>>().Add(new PlainItem { Name = "plain" });
        await Get<IUnitOfWork>().SaveAsync();

        var audit = Assert.Single(await Get<TestDbContext>().Set<Audit>().ToListAsync());
        Assert.Equal(nameof(AuditedItem), audit.EntityName);
        Assert.Equal(audited.Id, audit.EntityId);
        Assert.Equal("INSERT", audit.ActionType);
        Assert.Equal("user-42", audit.UserId);
        Assert.Equal("10.1.2.3", audit.IpAddress);
        Assert.Equal("Tv", audit.ClientType);
    }

    /// <summary>
    /// The scope is disposed before the host that owns its provider.
    /// </summary>
    public void Dispose()
    {
        _scope.Dispose();
        _host.Dispose();
    }
}
