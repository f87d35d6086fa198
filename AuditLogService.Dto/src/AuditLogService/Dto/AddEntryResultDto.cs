/*
 * Wraps the EntryDto returned after an entry is added.
 */
namespace AuditLogService.Dto
{
	public class AddEntryResultDto
	{
		public EntryDto Entry { get; set; }
	}
}
