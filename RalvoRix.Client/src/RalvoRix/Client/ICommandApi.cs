/*
 * Declares a RestEase HTTP client for indicator commands. It lists commands by date range or by
 * status, creates them, updates a command's status and reads an indicator's sync status.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestEase;
using RalvoRix.Dto;

namespace RalvoRix.Client
{
	public interface ICommandApi
	{
		/// <summary>
		/// RestEase drops null query values, so fromDate, toDate and length are each optional
		/// filters.
		/// </summary>
		[Get("/api/commands/indicator/{indicatorId}")]
		Task<IEnumerable<IndicatorCommandDto>> Get(
			[Path] string indicatorId, 
			[Query] DateTime? fromDate,
			[Query] DateTime? toDate,
			[Query] int? length);

		/// <summary>
		/// The status enum value is written into the URL as a path segment.
		/// </summary>
		[Get("/api/commands/indicator/{indicatorId}/{status}")]
		Task<IEnumerable<IndicatorCommandDto>> Get(
			[Path] string indicatorId,
			[Path] IndicatorCommandStatus status);

		[Post("/api/commands/")]
		Task Post([Body] NewIndicatorCommandDto newCommand);

		[Put("/api/commands/{commandId}")]
		Task UpdateCommandStatus([Path] string commandId, [Body] UpdateIndicatorCommandDto dto);

		/// <summary>
		/// Returns a sync status summary for one indicator.
		/// </summary>
		[Get("/api/commands/indicator/{indicatorId}/status")]
		Task<SyncStatus> GetCommandSyncStatus([Path] string indicatorId);
	}

}
