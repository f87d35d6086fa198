/*
 * Declares a RestEase client that reads and adds log entries for an indicator. It also uploads
 * debug data as a byte array under a log id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RestEase;
using RalvoRix.Dto;

namespace RalvoRix.Client
{
	public interface ILogApi
	{
		[Get("/api/logs/indicator/{indicatorId}")]
		Task<IEnumerable<LogEntryDto>> Get([Path] string indicatorId);

		[Post("/api/logs/indicator/{indicatorId}")]
		Task Post([Path] string indicatorId, [Body] NewLogDto log);

		[Post("/api/logs/debug/{indicatorId}/{logId}")]
		Task PostDebug([Path] string indicatorId, [Path] string logId, [Body] byte[] bytes);
	}
}
