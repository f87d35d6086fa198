/*
 * One audit entry: its identity and version, the initiating actor, an operation name, three
 * timestamps stored as strings, and the versioned entities it covers.
 */
using System;
using System.Collections.Generic;
using AuditLogService.Dto;

namespace AuditLogService.Dto
{
	public class EntryDto
	{
		/// <summary>
		/// Only Id and Version are filled, both 0; all other members stay null.
		/// </summary>
		public EntryDto()
		{
			Id = new EntryIdDto();
			Version = new EntryVersionDto();
        }

		public EntryIdDto Id { get; set; }

		public EntryVersionDto Version { get; set; }

		public ActorDto Initiator { get; set; }

		public string Operation { get; set; }

		public string StartTime { get; set; }

		public string VersionTime { get; set; }

		public string EndTime { get; set; }

		public List<VersionedEntityDto> Scope { get; set; }
    }
}
