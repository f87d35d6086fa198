using System.Collections.Generic;
using AuditLogService.Dto;

namespace AuditLogService.Services
{
    /// <summary>
    /// The audit log entries of the request's tenant. UpdateEntry leaves the save to the caller's
    /// unit of work (TenantUnitOfWork of AuditLogDbContext), so in-process callers commit it with
    /// their own changes.
    /// </summary>
    public interface IAuditLogService
    {
        /// <summary>
        /// Saves the new entry at once, so the answer carries its id.
        /// </summary>
        EntryDto AddEntry(EntryDto entryDto);

        /// <summary>
        /// Null when no entry has the id.
        /// </summary>
        EntryDto UpdateEntry(EntryDto entryDto);

        IList<EntryDto> GetEntries();

        /// <summary>
        /// Null when no entry has the id.
        /// </summary>
        EntryDto GetEntry(int entryId);
    }
}
