/*
 * RestEase builds an HTTP client from these attributed methods: POST adds an entry and PUT updates
 * one on the same route, each sending the entry as the request body.
 */
using System.Threading.Tasks;
using AuditLogService.Dto;
using RestEase;

namespace AuditLogService.Client
{
    public interface IAuditLogApi
    {

        [Post("/api/auditLog/entry")]
        Task<AddEntryResultDto> AddEntry([Body]EntryDto entryDto);

        [Put("/api/auditLog/entry")]
        Task<UpdateEntryResultDto> UpdateEntry([Body]EntryDto entryDto);

        [Get("/api/auditLog/entries")]
        Task<AuditLogDto> GetEntries();
        
        /// <summary>
        /// The entryId argument fills the {entryId} route segment.
        /// </summary>
        [Get("/api/auditLog/entry/{entryId}")]
        Task<EntryDto> GetEntry([Path]int entryId);
    }
}
