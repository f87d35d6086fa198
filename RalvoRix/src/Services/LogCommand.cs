/*
 * An IndicatorCommand that also carries a file id and an integer position.
 */
using RalvoRix.Db.Data;

namespace RalvoRix.Services
{
	public class LogCommand : IndicatorCommand
	{
		public string FileId { get; set; }
		public int Position { get; set; }
	}
}
