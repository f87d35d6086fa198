/*
 * Reads Measurement rows, where one id can have several numbered versions and a State marks the
 * active one. Every method filters through the base Query and returns the first match, an
 * existence flag or a deferred sequence. IncludeAll and chained Include calls eager-load related
 * data, down to the library items of result matches and their spectrum and GHS data. The result of
 * version 1 is treated as the result for the whole id: GetResult always reads it, and
 * GetActiveWithResultLibraryitem falls back to it when the active version has none.
 */
namespace MeasurementService.Db.Repositories
{
    using System.Collections.Generic;
    using System.Linq;
    using DorriNo.Common.Autofac;
    using DorriNo.Common.Db;
    using MeasurementService.Db.Data;
    using System.Data.Entity;

    [InstancePerDependency]
    internal class MeasurementRepository : RepositoryBase<MeasurementDbContext, Measurement>, IMeasurementRepository
    {
        public MeasurementRepository(TenantDatabaseFactory<MeasurementDbContext> databaseFactory,
            AccessMode accessMode) : base(databaseFactory, accessMode) {}

        /// <summary>
        /// Filters by id in the query, then takes the first active row and returns its version, or
        /// null when the id is unknown or none of its versions is active.
        /// </summary>
        public int? GetActiveVersion(string id)
        {
            return Query(s => s.Id == id)
                   .FirstOrDefault(s => s.State == MeasurementState.Active)?.Version;
        }

        /// <summary>
        /// Filters on the id of the related MeasurementData, across all versions and states; the
        /// query runs only when the caller enumerates it.
        /// </summary>
        public IEnumerable<Measurement> GetMeasurementForMeasurementDataId(int measurementDataId)
        {
            return Query(s => s.MeasurementData.Id == measurementDataId);
        }

        /// <summary>
        /// Returns null when no version of the id is active.
        /// </summary>
        public Measurement GetActive(string id)
        {
            return Query(s => s.Id == id && s.State == MeasurementState.Active).IncludeAll().FirstOrDefault();
        }

        /// <summary>
        /// Matches any state. Unlike GetActive, it does not call IncludeAll.
        /// </summary>
        public Measurement GetMeasurementByVersion(string id, int version)
        {
            return Query(m => m.Id == id && m.Version == version).FirstOrDefault();
        }

        /// <summary>
        /// True if any version of the id exists, whatever its state.
        /// </summary>
        public bool Exists(string id)
        {
            return Query(s => s.Id == id).Any();
        }

        public Measurement GetActiveWithResultLibraryitem(string id)
        {
            // Loads the active version with its result matches and each match's library item,
            // measurement data, processed spectrum, language-specific data, custom data and GHS
            // classification and precautionary data.
            var measurement = Query(s => s.Id == id && s.State == MeasurementState.Active).IncludeAll()
                .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem))
                .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem.MeasurementData))
                .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem.MeasurementData.ProcessedSpectrum))
                 .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem.SubstanceLanguageSpecificData))
                .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem.SubstanceLanguageSpecificData.Select(lm => lm.CustomData)))
                .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem.SubstanceLanguageSpecificData.Select(lm => lm.GhsData)))
                .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem.SubstanceLanguageSpecificData.Select(lm => lm.GhsData.GhsClassification)))
                .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem.SubstanceLanguageSpecificData.Select(lm => lm.GhsData.GhsPrecautionary))).FirstOrDefault();
            // Only later versions borrow a result: an active version 3 with a null Result takes
            // version 1's, while an active version 1 without a result is returned as it is.
            if(measurement != null && measurement.Result == null && measurement.Version != 1)
            {
                // Uses the same include chain as above, so the borrowed result carries the same
                // loaded data.
                var firstVersion = Query(s => s.Id == id && s.Version == 1).IncludeAll()
                    .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem))
                    .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem.MeasurementData))
                    .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem.MeasurementData.ProcessedSpectrum))
                    .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem.SubstanceLanguageSpecificData))
                    .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem.SubstanceLanguageSpecificData.Select(lm => lm.CustomData)))
                    .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem.SubstanceLanguageSpecificData.Select(lm => lm.GhsData)))
                    .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem.SubstanceLanguageSpecificData.Select(lm => lm.GhsData.GhsClassification)))
                    .Include(m => m.Result.ResultMatches.Select(rm => rm.LibraryItem.SubstanceLanguageSpecificData.Select(lm => lm.GhsData.GhsPrecautionary))).FirstOrDefault();
                // If version 1 is missing, the whole call returns null even though an active
                // measurement was found.
                if(firstVersion == null)
                    return null;
                // The borrowed result is set only on the returned object; this method makes no
                // save call.
                measurement.Result = firstVersion.Result;
            }
            return measurement;
        }

        /// <summary>
        /// The get result.
        /// </summary>
        /// <param name="measurementId">
        /// The measurement id.
        /// </param>
        /// <returns>
        /// The <see cref="MeasurementResult"/>.
        /// </returns>
        public MeasurementResult GetResult(string measurementId)
        {
            // Reads version 1 whatever its state, projects to its result and loads the library
            // item of each match; null when there is no version 1.
            return Query(m => m.Id == measurementId && m.Version == 1)
                .Select(m => m.Result)
                .IncludeAll()
                 .Include(m => m.ResultMatches.Select(rm => rm.LibraryItem))
                .FirstOrDefault();
        }
    }
}
