/*
 * Stores measurements as versioned rows and reads them through repositories that are requested per
 * access mode. UpdateMeasurement never edits a row in place: it adds an Active row with version
 * plus one, then marks the old row Inactive. When an audit entry exists, it records both rows.
 * AddMeasurementIds posts a device command only for ids that are not yet stored. Filtered queries
 * apply a parsed filter expression on top of the query for active measurements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Linq;
using DorriNo.Common;
using DorriNo.Common.Audit;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using DorriNo.Common.Json;
using KellermanSoftware.CompareNetObjects;
using MeasurementService.Dto;
using log4net;
using Newtonsoft.Json;
using AuditLogService.Db.Data;
using AuditLogService.Extensions;
using MeasurementService.Db.Data;
using MeasurementService.Db.Repositories;
using RalvoRix.Client;
using RalvoRix.Dto;

namespace MeasurementService.Services.Private
{
  [InstancePerRequest]
  class MeasurementService : IMeasurementService
  {
    /// <summary>
    /// These factories hand out a repository for the requested access mode. Each method asks for
    /// ReadOnly or ReadWrite as it needs.
    /// </summary>
    private readonly Func<AccessMode, IMeasurementRepository> _measurementRepositoryProvider;
    private readonly Func<AccessMode, IMeasurementResultMatchRepository> _measurementResultMatchRepositoryProvider;
    private readonly ICommandApi _commandApi;

    private readonly IAuditContext _auditContext;
    private readonly ILog _log;
    private readonly IJsonHelper _jsonHelper;

    public MeasurementService(
      Func<AccessMode, IMeasurementRepository> measurementRepositoryProvider,
      Func<AccessMode, IMeasurementResultMatchRepository> measurementResultMatchRepositoryProvider,
      ICommandApi commandApi,
      IAuditContext auditContext,
      ILog log,
      IJsonHelper jsonHelper)
    {
      _measurementRepositoryProvider = measurementRepositoryProvider;
      _measurementResultMatchRepositoryProvider = measurementResultMatchRepositoryProvider;
      _commandApi = commandApi;

      _auditContext = auditContext;
      _log = log;
      _jsonHelper = jsonHelper;
    }

    public void AddMeasurementIds(IEnumerable<string> measurementIds, string indicatorId)
    {
      // Finds which of the given ids are already stored. For ids a, b and c with b stored, the
      // command carries only a and c.
      var existingMeasurementIds = _measurementRepositoryProvider(AccessMode.ReadOnly).Query(m => measurementIds.Contains(m.Id)).Select(m => m.Id).ToList();
      var addedMeasurementIds = measurementIds.Except(existingMeasurementIds).ToList();
      // When every id already exists, no command is posted.
      if (addedMeasurementIds.Any())
      {
        var indicatorCommand = new NewIndicatorCommandDto
          {
            IdList = addedMeasurementIds,
            Indicators = new List<string>(new[] {indicatorId}),
            Type = IndicatorCommandType.MeasurementsFromDevice,
            IsSystemCommand = true
          };

        _commandApi.Post(indicatorCommand);
      }
    }

    public bool ExistsMeasurement(string id)
    {
      return _measurementRepositoryProvider(AccessMode.ReadOnly).Exists(id);
    }

    public IEnumerable<Measurement> GetMeasurementForMeasurementDataId(int measurementDataId)
    { var measurements = _measurementRepositoryProvider(AccessMode.ReadOnly).GetMeasurementForMeasurementDataId(measurementDataId);
      return measurements;
    }

    public Measurement GetMeasurement(string id, AccessMode accessMode)
    {
      var measurement = _measurementRepositoryProvider(accessMode).GetActive(id);
      return measurement;
    }
    public Measurement GetMeasurementWithResultLibraryitem(string id, AccessMode accessMode)
    {
      var measurement = _measurementRepositoryProvider(accessMode).GetActiveWithResultLibraryitem(id);
      return measurement;
    }

    public Measurement GetMeasurement(string id, int version)
    {
      var measurement = _measurementRepositoryProvider(AccessMode.ReadOnly).GetMeasurementByVersion(id, version);
      return measurement;
    }

    public void AddMeasurement(Measurement measurement, string userName)
    {
      // New measurements are stored as Active, whatever state the caller set.
      measurement.State = MeasurementState.Active;

      _measurementRepositoryProvider(AccessMode.ReadWrite).Add(measurement, userName, false);

      var auditEntry = _auditContext.Entry;
      // Auditing is optional; when the context has no entry, the measurement is stored without
      // audit records.
      if (auditEntry != null)
      {
        auditEntry.AddEntity(Entity.Types.Measurement, measurement.Id, measurement.Version, measurement.State.ToString(), measurement);
        auditEntry.AddEntity(Entity.Types.Device, measurement.MeasurementData.DeviceId);
        auditEntry.AddEntity(Entity.Types.DeviceSerialNumber, measurement.MeasurementData.DeviceSerialNumber);
        auditEntry.AddEntity(Entity.Types.Spectroscopist, measurement.MeasurementData.Spectroscopist);
        // SessionNo is nullable and is audited only when present.
        if (measurement.MeasurementData.SessionNo != null)
        {
          auditEntry.AddEntity(Entity.Types.SessionNo, measurement.MeasurementData.SessionNo.Value.ToString());
        }
      }
    }

    public void UpdateMeasurement(Measurement measurement, string userName)
    {
      // This overload updates the row in place, unlike the overload below, which creates a new
      // version.
      _measurementRepositoryProvider(AccessMode.ReadWrite).Update(measurement, userName);
    }

    /// <summary>
    /// Builds a new version from the stored active row. The incoming data replaces the stored data
    /// only when the comparison finds a difference. Spectra and polynomials always come from the
    /// stored row.
    /// </summary>
    public void UpdateMeasurement(string measurementId, string tag, MeasurementData measurementData, string defaultMatchLibraryItemId, string userName)
    {
      _log.Debug($"UpdateMeasurement - measurementId: {measurementId}, tag: {tag}, measurementData: {_jsonHelper.Serialize(measurementData)},\ndefaultMatchLibraryItemId: {defaultMatchLibraryItemId}, userName: {userName}");
      // An empty incoming object is accepted only if it compares equal to the stored data;
      // otherwise the comparison below throws.
      var isEmptyMeasurementData = measurementData.IsEmpty();
      if (isEmptyMeasurementData)
      {
        _log.Warn("UpdateMeasurement() called with empty measurementData object.");
      }

      var repository = _measurementRepositoryProvider(AccessMode.ReadWrite);
      var measurement = repository.GetActive(measurementId);
      if (measurement == null)
        throw new ItemNotFoundException($"The measurement {measurementId} could not be found.");

      LibraryItem defaultMatch = null;
      // The default match must be one of the library items in this measurement's result matches. A
      // null id leaves the new version without a default match.
      if (defaultMatchLibraryItemId != null)
      {
        defaultMatch = repository.GetResult(measurementId).ResultMatches.Select(m => m.LibraryItem).FirstOrDefault(item => item.Id == defaultMatchLibraryItemId);
        if (defaultMatch == null)
          throw new ItemNotFoundException($"The default match with id {defaultMatchLibraryItemId} could not be found.");
      }

      // The new version starts with the stored data, so an unchanged update copies it forward.
      // Version 3 becomes version 4.
      var updatedMeasurement = new Measurement
      {
        Id = measurementId,
        Version = measurement.Version + 1,
        MeasurementData = measurement.MeasurementData,
        State = MeasurementState.Active,
        Tag = tag,
        DefaultMatchLibraryItem = defaultMatch
      };

      // make sure we keep the local timezone when comparing with eg. unregistered
      var timeOffset = measurement.MeasurementData.Time.Offset;
      // ToOffset keeps the same instant: 10:00+00:00 against a stored +02:00 offset becomes
      // 12:00+02:00 and compares equal.
      measurementData.Time = measurementData.Time.ToOffset(timeOffset);

      //restore these from the stored measurement
      measurementData.Background = measurement.MeasurementData.Background;
      measurementData.Foreground = measurement.MeasurementData.Foreground;
      measurementData.ProcessedSpectrum = measurement.MeasurementData.ProcessedSpectrum;

      // These values are copied before the comparison, so they never count as differences and the
      // new version carries the stored values.
      measurementData.NistPolynomial = measurement.MeasurementData.NistPolynomial;
      measurementData.XnmPolynomial = measurement.MeasurementData.XnmPolynomial;

      // The comparison ignores runtime types, key members, members marked IgnoreCompare and the
      // audit fields. It collects every difference so that the log lists all of them.
      var configuration = new ComparisonConfig
        {
          IgnoreObjectTypes = true,
          AttributesToIgnore = { typeof(KeyAttribute), typeof(IgnoreCompareAttribute) },
          MembersToIgnore = { "CreatedDate", "CreatedBy", "UpdatedDate", "UpdatedBy" },
          MaxDifferences = int.MaxValue
        };

      var compareLogic = new CompareLogic(configuration);
      var result = compareLogic.Compare(measurement.MeasurementData, measurementData);

      if (!result.AreEqual)
      {
        // Empty data that differs from the stored data is rejected before anything is written.
        if (isEmptyMeasurementData)
        {
          _log.Error($"MeasurementData is updated. Differences: {result.DifferencesString} but making it empty is an illegal modification.");
          throw new InvalidOperationException("Attempt to update MeasurementData to empty.");
        }

        _log.Debug($"MeasurementData is updated. Differences: {result.DifferencesString}");
        updatedMeasurement.MeasurementData = measurementData;
      }
      else
      {
        _log.Debug("Data is unchanged.");
      }

      repository.Add(updatedMeasurement, userName, false);

      // The old row keeps its version number; only its state changes.
      measurement.State = MeasurementState.Inactive;
      repository.Update(measurement, userName);

      var auditEntry = _auditContext.Entry;
      if (auditEntry != null)
      {
        // Both versions are audited under the same id, the old one now with state Inactive.
        auditEntry.AddEntity(Entity.Types.Measurement, measurementId, measurement.Version, measurement.State.ToString(), measurement);
        auditEntry.AddEntity(Entity.Types.Measurement, measurementId, updatedMeasurement.Version, updatedMeasurement.State.ToString(), updatedMeasurement);
      }
    }

    public MeasurementResultMatch GetMeasurementResultMatch(int id, AccessMode accessMode)
    {
      var measurementResultMatch = _measurementResultMatchRepositoryProvider(accessMode).GetById(id);
      return measurementResultMatch;
    }

    public void RemoveMeasurementResultMatch(int id)
    {
      // The match is loaded and deleted through the same ReadWrite repository.
      var repository = _measurementResultMatchRepositoryProvider(AccessMode.ReadWrite);
      var measurementResultMatch = repository.GetById(id);
      repository.Delete(measurementResultMatch);
    }

    public IQueryable<Measurement> GetIndicatorMeasurementsWithFilter(string filter, Func<string, string> columnMapper)
    {
      // columnMapper translates the column names in the filter. The parsed filter becomes an
      // expression over Measurement that narrows the active-measurement query.
      var filterParser = new Helpers.FilterParser(columnMapper);
      var expression = Helpers.ExpressionBuilder.GetExpression<Measurement>(filterParser.ParseFilter(filter));
      return GetIndicatorMeasurements().Where(expression);
    }

    public IQueryable<Measurement> GetIndicatorMeasurements()
    {
      // Only Active rows are returned, which leaves out versions replaced by UpdateMeasurement.
      // The includes load the data and processed spectrum with each row.
      return _measurementRepositoryProvider(AccessMode.ReadOnly).Query(m => m.State == MeasurementState.Active)
        .Include(m => m.MeasurementData)
        .Include(m => m.MeasurementData.ProcessedSpectrum);
    }

    public MeasurementResult GetMeasurementResult(string measurementId, AccessMode accessMode)
    {
      return _measurementRepositoryProvider(accessMode).GetResult(measurementId);
    }
  }
}
