/*
 * Wraps the EntryDto returned after an entry is updated.
 */
namespace AuditLogService.Dto
{
	public class UpdateEntryResultDto
	{
		public EntryDto Entry { get; set; }
	}
}
