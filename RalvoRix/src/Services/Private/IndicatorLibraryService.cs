/*
 * Keeps the per-indicator list of libraries and their states in the database, and adds every
 * change to the current request's audit entry. The indicator-based reads hide libraries marked
 * Upgraded, while the library-based reads return all states. AddLibrary either inserts one library
 * or changes its state. The list form of UpdateState matches the stored set against a reported
 * set: it adds new libraries as Active, sets known ones back to Active, and marks unreported
 * active ones as Upgraded or Removed. Each write is followed by AuditIndicatorLibrary.
 */
using DorriNo.Common.Audit;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using System;
using System.Collections.Generic;
using System.Linq;
using AuditLogService.Dto;
using AuditLogService.Extensions;
using static AuditLogService.Db.Data.Entity;
using log4net;
using DorriNo.Common;
using RalvoRix.Db.Models;
using RalvoRix.Db.Repositories;
using RalvoRix.Db.Data;

namespace RalvoRix.Services.Private
{
	[InstancePerRequest]
	internal class IndicatorLibraryService : IIndicatorLibraryService
	{
		private readonly Func<AccessMode, IIndicatorLibraryRepository> indicatorLibraryRepositoryProvider;
		private readonly IAuditContext auditContext;
		private readonly ILog log;

		public IndicatorLibraryService(Func<AccessMode, IIndicatorLibraryRepository> indicatorLibraryRepositoryProvider, IAuditContext auditContext, ILog log)
		{
			this.indicatorLibraryRepositoryProvider = indicatorLibraryRepositoryProvider;
			this.auditContext = auditContext;
			this.log = log;
		}

		private void AuditIndicatorLibrary(IndicatorLibrary indicatorLibrary)
		{
			EntryDto entryDto = auditContext.Entry;
			// With no audit entry, nothing is recorded, and the database write that came before
			// still stands.
			if (entryDto == null)
			{
				return;
			}

			// Records library id, version and state name together with the entity itself.
			entryDto.AddEntity(Types.Library, indicatorLibrary.LibraryId, indicatorLibrary.LibraryVersion, indicatorLibrary.State.ToString(), indicatorLibrary);
		}

		public IEnumerable<IndicatorLibrary> GetByIndicator(string indicatorId)
		{
			// Rows in the Upgraded state are left out, while Removed rows are still returned.
			return indicatorLibraryRepositoryProvider(AccessMode.ReadOnly).GetByIndicator(indicatorId).Where(m => m.State != IndicatorLibraryState.Upgraded).ToList();
		}

		public IEnumerable<IndicatorLibraryWithIndicatorCount> GetWithIndicatorCount(string indicatorId)
		{
			return indicatorLibraryRepositoryProvider(AccessMode.ReadOnly).GetWithIndicatorCount(indicatorId)
				.Where(m => m.State != IndicatorLibraryState.Upgraded).ToList();
		}

		public IEnumerable<IndicatorLibrary> GetByLibrary(string libraryId, int libraryVersion)
		{
			// Unlike GetByIndicator, this returns rows in every state, Upgraded included.
			return indicatorLibraryRepositoryProvider(AccessMode.ReadOnly).GetByLibrary(libraryId, libraryVersion).ToList();
		}

		public int GetIndicatorCount(string libraryId, int libraryVersion)
		{
			// Counts rows in every state, Removed and Upgraded included.
			return indicatorLibraryRepositoryProvider(AccessMode.ReadOnly).GetByLibrary(libraryId, libraryVersion).Count();
		}

		public void AddLibrary(IndicatorLibrary library, string userName)
		{
			var repository = indicatorLibraryRepositoryProvider(AccessMode.ReadWrite);
			// Looks up by indicator, library id and version together; when the row exists with the
			// same state, nothing is written or audited.
			var existingLibrary = repository.GetByIndicatorAndLibrary(library.IndicatorId, library.LibraryId, library.LibraryVersion);
			if (existingLibrary == null)
			{
				log.Info($"Adding library {library.LibraryId}/{library.LibraryVersion} on indicator {library.IndicatorId}");
				repository.Add(library, userName, false);
				AuditIndicatorLibrary(library);
			}
			else if (existingLibrary.State != library.State)
			{
				log.Info($"Library already exists. Updating state for library {library.LibraryId}/{library.LibraryVersion} on indicator {library.IndicatorId} to {library.State}");
				existingLibrary.State = library.State;
				// Only State is copied onto the stored row; the incoming library's other fields
				// are not saved.
				repository.Update(existingLibrary, userName);
				AuditIndicatorLibrary(existingLibrary);

			}
		}

		/// <summary>
		/// Example: stored A/1 Active, B/1 Active, C/2 Removed; reported A/2 and C/2. A/2 is added
		/// as Active, C/2 is set to Active, A/1 becomes Upgraded because library A is still
		/// reported, and B/1 becomes Removed.
		/// </summary>
		public void UpdateState(string indicatorId, IList<IndicatorLibrary> indicatorLibraries, string userName)
		{
			var repository = indicatorLibraryRepositoryProvider(AccessMode.ReadWrite);

			// Get all libraries existing for indicator
			var allExistingLibraries = repository.GetByIndicator(indicatorId).ToList();

			// Check for new or updated libraries against existing libraries
			foreach (var library in indicatorLibraries)
			{
				// The existing list is loaded once, before any change, and rows added in this loop
				// are not put into it.
				var existingLibrary = allExistingLibraries.FirstOrDefault(ex => ex.LibraryId == library.LibraryId && ex.LibraryVersion == library.LibraryVersion);
				if (existingLibrary == null)
				{
					log.Warn($"Library {library.LibraryId}/{library.LibraryVersion} on indicator {indicatorId} is missing in DorriNo. Added.");
					// The caller's list item is changed in place, getting the indicator id and the
					// Active state before it is inserted.
					library.IndicatorId = indicatorId;
					library.State = IndicatorLibraryState.Active;
					repository.Add(library, userName, false);
					AuditIndicatorLibrary(library);
				}
				else if (existingLibrary.State != IndicatorLibraryState.Active)
				{
					log.Info($"Library {library.LibraryId}/{library.LibraryVersion} on indicator {indicatorId} is now marked as published.");
					existingLibrary.State = IndicatorLibraryState.Active;
					repository.Update(existingLibrary, userName);
					AuditIndicatorLibrary(existingLibrary);
				}
			}

			// Check for removed libraries against existing libraries
			foreach (var existingLibrary in allExistingLibraries.Where(ex => !indicatorLibraries.Any(il => il.LibraryId == ex.LibraryId && il.LibraryVersion == ex.LibraryVersion) && ex.State == IndicatorLibraryState.Active))
			{
				// Only Active rows missing from the report by id and version reach this point; a
				// reported entry with the same library id but another version marks an upgrade.
				if (indicatorLibraries.FirstOrDefault(il => il.LibraryId == existingLibrary.LibraryId) != null)
				{
					log.Info($"Library {existingLibrary.LibraryId}/{existingLibrary.LibraryVersion} on indicator {indicatorId} is marked as upgraded.");
					existingLibrary.State = IndicatorLibraryState.Upgraded;
				}
				else
				{
					log.Info($"Library {existingLibrary.LibraryId}/{existingLibrary.LibraryVersion} is missing on indicator {indicatorId}. Marked as removed.");
					existingLibrary.State = IndicatorLibraryState.Removed;
				}
				repository.Update(existingLibrary, userName);
				AuditIndicatorLibrary(existingLibrary);
			}
		}

		/// <summary>
		/// Sets the given state on one library, writing with an empty user name; when no such row
		/// exists, nothing happens.
		/// </summary>
		public void UpdateState(string indicatorId, string libraryId, int libraryVersion, IndicatorLibraryState state)
		{
			var repository = indicatorLibraryRepositoryProvider(AccessMode.ReadWrite);
			var library = repository.GetByIndicatorAndLibrary(indicatorId, libraryId, libraryVersion);
			if (library != null)
			{
				log.Info($"Library {libraryId}/{libraryVersion} on indicator {indicatorId} is now marked as {state}.");
				library.State = state;
				repository.Update(library, "");
				AuditIndicatorLibrary(library);
			}
		}
	}
}
