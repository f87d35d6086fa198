/*
 * Holds an entity's integer version. A parameterless instance copies First and so starts at 0; the
 * copy constructor takes only the number.
 */
using System;

namespace AuditLogService.Dto
{
	public class EntityVersionDto
	{
        public static readonly EntityVersionDto First = new EntityVersionDto(0);

        public EntityVersionDto()
			: this(First)
		{
            
		}

        public EntityVersionDto(int version)
        {
            Version = version;
        }

        public EntityVersionDto(EntityVersionDto entityVersionDto)
		   : this(entityVersionDto.Version)
        {

        }

        public int Version { get; set; }
	}
}
