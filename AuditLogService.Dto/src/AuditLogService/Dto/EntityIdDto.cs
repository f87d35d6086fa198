/*
 * Wraps an entity identifier string, which ToString returns unchanged. The parameterless
 * constructor copies the empty Unknown value into a new instance instead of reusing the static.
 */
namespace AuditLogService.Dto
{
	public class EntityIdDto
	{
        public static readonly EntityIdDto Unknown = new EntityIdDto("");

        public EntityIdDto()
			: this(Unknown)
		{
		}

        public EntityIdDto(string id)
        {
            Id = id;
        }

        public EntityIdDto(EntityIdDto entityIdDto)
                 : this(entityIdDto.Id)
        {
        }

        public string Id { get; set; }

		public override string ToString()
		{
			return Id;
		}
    }
}
