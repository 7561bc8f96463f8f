/*
 * Turns pending tracked changes into Audit rows. AuditLog skips entries that are unchanged,
 * detached or not IAuditable, and adds one Audit per remaining entry, tagged with the token's user
 * id and the client request details. The rows are only added to the context and are written by the
 * SaveChanges that follows, so AuditLog must run before it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using SharedKernel.Common.Extenstions;
using SharedKernel.Data.Interfaces;
using SharedKernel.Data.Models;
using SharedKernel.Request;
using SharedKernel.Token.Interfaces;
using System.Text.Json.Serialization;
using System.Text.Json;

namespace SharedKernel.Data.Services;

public class RepositoryAudit : IRepositoryAudit
{
    private readonly IDbContext _dbContext;
    private readonly ITokenService _tokenService;
    private readonly IClientRequestService _clientRequestService;

    public RepositoryAudit(IDbContext dbContext, ITokenService tokenService, IClientRequestService clientRequestService)
    {
        _dbContext = dbContext;
        _tokenService = tokenService;
        _clientRequestService = clientRequestService;
    }
    public void AuditLog()
    {
        var userId = GetUserId();
        // Forces change detection so the states read below include edits made since the last scan.
        _dbContext.ChangeTracker.DetectChanges();
        // Copied to a list because adding Audit rows changes the tracker during the loop; those
        // new rows stay out of this snapshot.
        var entries = _dbContext.ChangeTracker.Entries().ToList();
        foreach (var entry in entries)
        {
            if (entry.State == EntityState.Detached || entry.State == EntityState.Unchanged || !(entry.Entity is IAuditable))
                continue;

            var clientRequest = _clientRequestService.Get();

            // Modified is the only state left, so it maps to UPDATE, and a soft delete through
            // RepositoryBase arrives as UPDATE too. Single throws when the key spans several
            // properties. IgnoreCycles writes null for back-references instead of failing.
            var auditEntry = new Audit()
            {
                ActionType = entry.State == EntityState.Added
                            ? "INSERT"
                            : entry.State == EntityState.Deleted
                                ? "DELETE"
                                : "UPDATE",
                EntityId = entry.Properties.Single(p => p.Metadata.IsPrimaryKey()).CurrentValue.ToString(),
                EntityName = entry.Metadata.ClrType.Name,
                UserId = userId,
                TimeStamp = DateTimeExtention.UtcNow(),
                Changes = JsonSerializer.Serialize(entry.Entity, new JsonSerializerOptions
                {
                    ReferenceHandler = ReferenceHandler.IgnoreCycles,
                }),
                IpAddress = clientRequest.IpAddress.ToString(),
                BaseAddress = clientRequest.IpAddress.ToString(),
                ClientType = clientRequest.ClientType.ToString(),
                Host = clientRequest.Host.ToString(),
                Scheme = clientRequest.Scheme,
                UrlReferrer = clientRequest.UrlReferrer,
                UserAgent = clientRequest.UserAgent,
                Version = clientRequest.ApiVersion,
                TempProperties = entry.Properties.Where(p => p.IsTemporary).ToList(),
            };

            _dbContext.Set<Audit>().Add(auditEntry);
        }

    }

    private string GetUserId()
    {
        // The user id is null when the token result is not successful, so changes without a user
        // are still audited.
        var result = _tokenService.GetTokenUserId();
        string userId = null;
        if (result.Success)
        {
            userId = result.Data;
        }

        return userId;
    }
}
