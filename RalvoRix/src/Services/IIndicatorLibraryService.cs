/*
 * Contract linking indicators to library versions: list the links by indicator or by library id
 * and version, count the indicators on a library version, and add a link.
 */
using System.Collections.Generic;
using RalvoRix.Db.Data;
using RalvoRix.Db.Models;

namespace RalvoRix.Services
{
	public interface IIndicatorLibraryService
	{
		IEnumerable<IndicatorLibrary> GetByIndicator(string indicatorId);
		IEnumerable<IndicatorLibraryWithIndicatorCount> GetWithIndicatorCount(string indicatorId);
		IEnumerable<IndicatorLibrary> GetByLibrary(string libraryId, int libraryVersion);
		int GetIndicatorCount(string libraryId, int libraryVersion);
		void AddLibrary(IndicatorLibrary library, string userName);
		/// <summary>
		/// There are two UpdateState overloads. This one takes a whole list of the indicator's
		/// libraries and a user name; the next sets the state of a single library version without a
		/// user name.
		/// </summary>
		void UpdateState(string indicatorId, IList<IndicatorLibrary> indicatorLibraries, string userName);
		void UpdateState(string indicatorId, string libraryId, int libraryVersion, IndicatorLibraryState state);
	}
}
