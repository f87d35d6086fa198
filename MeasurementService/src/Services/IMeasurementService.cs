using System.Collections.Generic;
using MeasurementService.Db.Data;
using MeasurementService.Dto;
using System.Linq;
using System;
using DorriNo.Common.Db;

namespace MeasurementService.Services
{
    /// <summary>
    /// Measurements are keyed by string id, while result matches and measurement data use int ids.
    /// The two IQueryable getters return composable queries, so callers can apply OrderByExtension
    /// sorting before execution. GetIndicatorMeasurementsWithFilter uses columnMapper to turn
    /// column names in the filter.
    /// </summary>
    public interface IMeasurementService
    {
        /// <summary>
        /// Adds an 'empty' measurement to the database.
        /// </summary>
        /// <param name="measurementIds"></param>
        void AddMeasurementIds(IEnumerable<string> measurementIds, string indicatorId);

        /// <summary>
        /// Checks if the measurement exists or not.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool ExistsMeasurement(string id);

        /// <summary>
        /// May return no measurements, one, or several for a single data id.
        /// </summary>
        IEnumerable<Measurement> GetMeasurementForMeasurementDataId(int measurementDataId);

        /// <summary>
        /// Gets the specified measurement.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Measurement GetMeasurement(string id, AccessMode readWrite);

        /// <summary>
        /// Gets the specified measurement.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        Measurement GetMeasurement(string id, int version);

        /// <summary>
        /// Gets the measurement with the result library item.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Measurement GetMeasurementWithResultLibraryitem(string id, AccessMode accessMode);

        /// <summary>
        /// Adds a measurement to the DB.
        /// </summary>
        /// <param name="measurement"></param>
        void AddMeasurement(Measurement measurement, string userName);

        /// <summary>
        /// Updates the given measurement.
        /// </summary>
        /// <param name="measurement"></param>
        void UpdateMeasurement(Measurement measurement, string userName);

        /// <summary>
        /// Updates the specified measurement with the given measurement data.
        /// </summary>
        /// <param name="measurementId"></param>
        /// <param name="tag"></param>
        /// <param name="measurementData"></param>
        void UpdateMeasurement(string measurementId, string tag, MeasurementData measurementData, string defaultMatchLibraryItemId, string userName);

        /// <summary>
        /// Result matches use int ids, not the string ids of measurements.
        /// </summary>
        MeasurementResultMatch GetMeasurementResultMatch(int id, AccessMode accessMode);

        /// <summary>
        /// Takes no user name, unlike the measurement add and update methods.
        /// </summary>
        void RemoveMeasurementResultMatch(int id);

        /// <summary>
        /// Gets the indicator measurements using mapper for
        /// mapping columns
        /// </summary>
        /// <returns></returns>
        IQueryable<Measurement> GetIndicatorMeasurementsWithFilter(string filter, Func<string, string> columnMapper);

        /// <summary>
        /// Gets the indicator measurements
        /// </summary>
        /// <returns></returns>
        IQueryable<Measurement> GetIndicatorMeasurements();

        /// <summary>
        /// Looks up the result by string measurement id and AccessMode, the same way GetMeasurement
        /// does.
        /// </summary>
        MeasurementResult GetMeasurementResult(string measurementId, AccessMode accessMode);
    }
}
