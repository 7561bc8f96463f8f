/*
 * Declares a single audit-logging hook for repositories.
 */
namespace SharedKernel.Data.Interfaces;

public interface IRepositoryAudit
{
    public void AuditLog();
}
