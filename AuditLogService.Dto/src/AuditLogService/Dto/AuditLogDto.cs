/*
 * A list of audit entries; Entries is null until assigned.
 */
using System.Collections.Generic;

namespace AuditLogService.Dto
{
	public class AuditLogDto
	{
		public IList<EntryDto> Entries { get; set; }
	}
}
