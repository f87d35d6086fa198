/*
 * Pairs an entity kind with its string identifier. It defaults to Unknown with a fresh empty id,
 * and the copy constructor shares the source's EntityIdDto instance.
 */
using System;
using AuditLogService.Dto;

namespace AuditLogService.Dto
{
	public class EntityDto
	{
		public EntityDto()
			: this(EntityTypes.Unknown, new EntityIdDto(EntityIdDto.Unknown))
		{
		}

		public EntityDto(EntityTypes type, EntityIdDto entityIdDto)
		{
			Type = type;
			Id = entityIdDto;
		}

        public EntityDto(EntityDto entityDto)
			: this(entityDto.Type, entityDto.Id)
		{
		}

		public EntityTypes Type { get; set; }
        
		public EntityIdDto Id { get; set; }
	}
}
