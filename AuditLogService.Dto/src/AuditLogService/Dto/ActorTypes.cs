/*
 * Kinds of actor behind an entry; None is the zero default.
 */
namespace AuditLogService.Dto
{
	public enum ActorTypes
	{
		None,
		User,
        Op,
        Instrument,
        DorriNo
    }
}
