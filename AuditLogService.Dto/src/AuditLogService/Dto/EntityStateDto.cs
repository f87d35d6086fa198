/*
 * Wraps a free-form state string. Without arguments it holds the empty string, matching Unknown,
 * and ToString returns State.
 */
namespace AuditLogService.Dto
{
	public class EntityStateDto
	{
		public const string Unknown = "";

		public EntityStateDto()
			: this("")
		{

		}

		public EntityStateDto(string state)
		{
			State = state;
		}

		public EntityStateDto(EntityStateDto state)
			: this(state.State)
		{
		}

		public string State { get; set; }

		public override string ToString()
		{
			return State;
		}
	}
}
