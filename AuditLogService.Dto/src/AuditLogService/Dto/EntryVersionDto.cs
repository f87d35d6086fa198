/*
 * Holds an entry's integer version. The parameterless constructor copies First into a new
 * instance, giving 0, and VersionedEntityDto falls back to such an instance.
 */
using System;

namespace AuditLogService.Dto
{
	public class EntryVersionDto
	{
        public static readonly EntryVersionDto First = new EntryVersionDto(0);

        public EntryVersionDto()
            : this(First)
        {

        }

        public EntryVersionDto(int version)
        {
            Version = version;
        }

        public EntryVersionDto(EntryVersionDto entryVersionDto)
            : this(entryVersionDto.Version)
        {

        }

        public int Version { get; set; }
    }
}
