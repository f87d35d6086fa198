/*
 * Declares a RestEase client that reads and updates indicators, starts an upgrade and tells an
 * indicator to fetch a file.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RestEase;
using RalvoRix.Dto;

namespace RalvoRix.Client
{
	public interface IIndicatorApi
	{
		[Get("/api/indicators/info/{idList}")]
		Task<IEnumerable<IndicatorInfoDto>> GetInfo([Path] string idList = null);

		[Get("/api/indicators/{indicatorId}")]
		Task<IndicatorDto> Get([Path] string indicatorId);

		[Post("/api/indicators/{indicatorId}")]
		Task Post([Path] string indicatorId, [Body] UpdateIndicatorDto updatedIndicator);

		/// <summary>
		/// A GET that returns no body, with the target version passed in the query string.
		/// </summary>
		[Get("/api/indicators/{indicatorId}/upgrade")]
		Task Upgrade([Path] string indicatorId, [Query] string version);

		/// <summary>
		/// RestEase URL-encodes path values by default, so a slash in filePath does not add
		/// segments.
		/// </summary>
		[Post("/api/indicators/{indicatorId}/sendFile/{filePath}")]
		Task SendFile([Path] string indicatorId, [Path] string filePath);

	}
}
