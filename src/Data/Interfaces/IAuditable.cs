namespace SharedKernel.Data.Interfaces;

/// <summary>
/// Marks an entity whose inserts, updates and deletes RepositoryAudit records.
/// </summary>
public interface IAuditable
{
}
