/*
 * Declares a RestEase client linking libraries to indicators. It queries by indicator or by
 * library, counts indicators per library and pushes or records library state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RestEase;
using RalvoRix.Dto;

namespace RalvoRix.Client
{
	public interface IIndicatorLibraryApi
	{
		[Get("/api/indicatorLibraries/indicator/{indicatorId}")]
		Task<IEnumerable<IndicatorLibraryWithIndicatorCountDto>> GetByIndicator([Path] string indicatorId);

		/// <summary>
		/// A library is identified by its id plus an integer version, both placed in the path.
		/// </summary>
		[Get("/api/indicatorLibraries/library/{libraryId}/{libraryVersion}")]
		Task<IEnumerable<IndicatorLibraryDto>> GetByLibrary([Path] string libraryId, [Path] int libraryVersion);

		/// <summary>
		/// Returns just the count as a plain integer.
		/// </summary>
		[Get("/api/indicatorLibraries/indicatorCount/{libraryId}/{libraryVersion}")]
		Task<int> GetIndicatorCount([Path] string libraryId, [Path] int libraryVersion);

		[Put("/api/indicatorLibraries/sendToIndicator")]
		Task SendToIndicator([Body] LibrariesToIndicatorDto dto);

		/// <summary>
		/// Sends the list of library states for one indicator in the body.
		/// </summary>
		[Post("/api/indicatorLibraries/indicator/{indicatorId}/update")]
		Task UpdateState([Path] string indicatorId, [Body] IList<LibraryOnIndicatorDto> libraryOnIndicator);
	}
}
