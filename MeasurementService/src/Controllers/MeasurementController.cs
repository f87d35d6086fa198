/*
 * Serves the measurement endpoints under api/measurements: bulk ingest of measurements together
 * with the library items they reference, updates, a paged and filtered list, and detail reads that
 * fetch spectrum data through the spectrum service. Ingest runs in a fixed order. Missing library
 * items are mirrored first, then each new measurement is mapped and linked to them, and spectrum
 * payloads are gathered in one dictionary keyed by entity spectrum. After that the changes are
 * saved, the spectra are uploaded to the blob repository and a tenant event is raised. Every write
 * goes through SaveChanges, which commits any pending audit entry before the measurement unit of
 * work.
 */
using AutoMapper;
using AuditLogService.Db.Data;
using DorriNo.Common.Audit;
using DorriNo.Common.Db;
using DorriNo.Common.Json;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Errors;
using EventService.Client;
using MeasurementService.Db.Data;
using MeasurementService.Dto;
using MeasurementService.Helpers;
using MeasurementService.Models;
using MeasurementService.Services;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using DorriNo.Common.Web.Validation;
using log4net;

namespace MeasurementService.Controllers
{
    [RoutePrefix("api/measurements")]
    public class MeasurementController : DorriNoApiController
    {
        private readonly ILog _log;
        private readonly IMeasurementService _measurementService;
        private readonly IAuditContext _auditContext;
        private readonly AuditLogService.Services.IAuditLogService _auditLogService;
        private readonly ILibraryService _libraryService;
        private readonly BlobRepositoryService.Client.IBlobRepositoryClient _blobRepositoryClient;

        /// <summary>
        /// Two separate units of work, one per database; SaveChanges commits the audit one first
        /// and the measurement one second.
        /// </summary>
        private readonly TenantUnitOfWork<Db.Data.MeasurementDbContext> _unitOfWork;
        private readonly TenantUnitOfWork<AuditLogDbContext> _auditLogUnitOfWork;

        private readonly IEventClient _eventClient;

        private readonly ISpectrumService _spectrumService;
        private readonly IJsonHelper _jsonHelper;

        public MeasurementController(ILog log, IMeasurementService measurementService, AuditLogService.Services.IAuditLogService auditLogService, IAuditContext auditContext, ILibraryService libraryService, BlobRepositoryService.Client.IBlobRepositoryClient blobRepositoryClient, TenantUnitOfWork<Db.Data.MeasurementDbContext> unitOfWork, TenantUnitOfWork<AuditLogDbContext> auditLogUnitOfWork, IEventClient eventClient, ISpectrumService spectrumService, IJsonHelper jsonHelper)
        {
            _log = log;
            _measurementService = measurementService;
            _auditContext = auditContext;
            _auditLogService = auditLogService;
            _libraryService = libraryService;
            _blobRepositoryClient = blobRepositoryClient;
            _spectrumService = spectrumService;
            _unitOfWork = unitOfWork;
            _auditLogUnitOfWork = auditLogUnitOfWork;
            _eventClient = eventClient;
            _jsonHelper = jsonHelper;
        }

        /// <summary>
        /// An audit entry is written only when the audit context holds one. Because the audit save
        /// comes first, it is already committed when the measurement save runs.
        /// </summary>
        private void SaveChanges()
        {
            if (_auditContext.Entry != null)
            {
                _auditLogService.UpdateEntry(_auditContext.Entry);
                _auditLogUnitOfWork.SaveChanges();
            }

            _unitOfWork.SaveChanges();
        }

        [Route("ids")]
        [HttpPost]
        [ValidateModelState]
        [CheckModelForNull]
        public void AddMeasurementIds(AddMeasurementIdsDto addMeasurementIdsDto)
        {
            _log.Info("Measurements IDs POST");

            // An empty id list is logged and returns without calling the service.
            if (!addMeasurementIdsDto.MeasurementIds.Any())
            {
                _log.Info("No measurements to add");
                return;
            }

            _measurementService.AddMeasurementIds(addMeasurementIdsDto.MeasurementIds, addMeasurementIdsDto.IndicatorId);
        }

        [Route("")]
        [HttpPost]
        [ValidateModelState]
        [SwaggerResponse(HttpStatusCode.BadRequest, "Measurement can not be added because of the state of the library.")]
        public async Task AddMeasurement(AddMeasurementsDto addMeasurementsDto)
        {
            _log.Info("Measurements POST");

            // An empty batch is logged and returns before any library lookup, save, upload or
            // event.
            if (!addMeasurementsDto.Measurements.Any())
            {
                _log.Info("No measurements to add");
                return;
            }

            // Collects spectrum payloads from mirrored library items and from new measurements,
            // keyed by the entity spectrum whose SpectrumDataId later names the blob. It is filled
            // during mapping and uploaded only after the database save.
            var spectra = new Dictionary<MeasurementService.Db.Data.Spectrum, SpectrumDataDto>();

            try 
            {
                foreach (var addMeasurementDto in addMeasurementsDto.Measurements)
                {
                    // Library items are processed for every DTO, so they are still mirrored and
                    // their spectra queued even when the measurement itself is skipped as a
                    // duplicate.
                    var libraryItemLookup = AddLibraryItems(addMeasurementDto, spectra);

                    // Duplicates are detected by ResultEntry.Id; an existing measurement is logged
                    // and left unchanged rather than updated.
                    if (_measurementService.GetMeasurement(addMeasurementDto.ResultEntry.Id, AccessMode.ReadWrite) == null)
                    {
                        _log.Info($"Adding measurement: Id={addMeasurementDto.ResultEntry.Id}");
                        AddMeasurement(addMeasurementDto, libraryItemLookup, spectra);
                    }
                    else
                    {
                        _log.Info($"Measurement is already in database. Ignored. Id={addMeasurementDto.ResultEntry.Id}");
                    }
                }

                // One save covers the whole batch. If it throws, no blob is uploaded and no event
                // is raised.
                SaveChanges();

                // Uploads are awaited one at a time after the rows are saved; if one throws, the
                // remaining uploads and the event are skipped.
                foreach (var entry in spectra)
                {
                    await AddSpectrumToBlobService(entry.Key, entry.Value);
                }

                // Includes every submitted id, skipped duplicates too; ids "a" and "b" become the
                // event payload "a,b".
                var measurementIds = addMeasurementsDto.Measurements.Select(m => m.ResultEntry.Id).ToList();

                _eventClient.TenantEvent(EventType.Added, string.Join(",", measurementIds), "Measurement", GetUserName());
            }
            catch (InvalidStateException ex)
            {
                // Turns a library-state failure into a 400 with the service's message, matching
                // the Swagger response declared above.
                throw BadRequestException(ex.Message);
            }
        }

        [HttpPut]
        [Route("{measurementId}")]
        public void UpdateMeasurement(string measurementId, [FromBody] UpdateMeasurementDto dto)
        {
            _log.Info($"PUT UpdateMeasurement {measurementId}");
            _log.Debug($"UpdateMeasurementDto: {_jsonHelper.Serialize(dto, DebugLevel.High)}");

            try
            {
                var userName = GetUserName();
                // The DTO's measurement data is mapped to the MeasurementData model before the
                // service applies it together with the tag and the default match id.
                var measurementData = Mapper.Map<MeasurementData>(dto.MeasurementData);
                _measurementService.UpdateMeasurement(measurementId, dto.Tag, measurementData, dto.DefaultMatchLibraryItemId, userName);
                SaveChanges();

                _eventClient.TenantEvent(EventType.Updated, measurementId, "Measurement", userName);
            }
            catch (ItemNotFoundException ex)
            {
                // A missing measurement becomes a 404 carrying the service's message; no save or
                // event happens in that case.
                throw NotFoundException(ex.Message);
            }
        }

        /// <summary>
        /// Maps the result entry to an entity, swaps its match library items for stored ones,
        /// queues its spectra, then hands it to the service under the current user name.
        /// </summary>
        private void AddMeasurement(AddMeasurementDto addMeasurementDto, Dictionary<string, LibraryItemDto> libraryItemLookup, Dictionary<MeasurementService.Db.Data.Spectrum, SpectrumDataDto> spectra)
        {
            var measurement = Mapper.Map<MeasurementService.Db.Data.Measurement>(addMeasurementDto.ResultEntry);
            AddLibraryItemReferences(addMeasurementDto, measurement, libraryItemLookup);

            // Each call pairs a DTO spectrum with its counterpart on the mapped entity; a null DTO
            // spectrum queues nothing.
            PrepareSpectrum(addMeasurementDto.ResultEntry.Background, measurement.MeasurementData.Background, spectra);
            PrepareSpectrum(addMeasurementDto.ResultEntry.Foreground, measurement.MeasurementData.Foreground, spectra);
            PrepareSpectrum(addMeasurementDto.ResultEntry.ProcessedSpectrum, measurement.MeasurementData.ProcessedSpectrum, spectra);

            // The mixtures spectrum is optional in the DTO, so it is queued only when present.
            if (addMeasurementDto.ResultEntry.Result.ScreenMixturesSpectrum != null)
            {
                PrepareSpectrum(addMeasurementDto.ResultEntry.Result.ScreenMixturesSpectrum, measurement.Result.ScreenMixturesSpectrum, spectra);
            }

            _measurementService.AddMeasurement(measurement, GetUserName());
        }

        /// <summary>
        /// Builds a data object of the concrete type TSpectrumDataDto, copies the JCamp data as an
        /// array along with the peak amplitudes and positions, and lets the optional callback fill
        /// subtype fields. dto.Data must be non-null whenever dto is.
        /// </summary>
        private void PrepareSpectrum<TSpectrumDto, TSpectrumDataDto>(TSpectrumDto dto, MeasurementService.Db.Data.Spectrum spectrum, Dictionary<MeasurementService.Db.Data.Spectrum, SpectrumDataDto> spectra, Action<TSpectrumDataDto> subclassMappings = null)
            where TSpectrumDto : SpectrumDto
            where TSpectrumDataDto : SpectrumDataDto, new()
        {
            if (dto == null)
            {
                return;
            }
            var data = new TSpectrumDataDto
            {
                JCampData = dto.Data.ToArray(),
                PeakAmplitudes = dto.PeakAmplitudes,
                PeakPositions = dto.PeakPositions
            };

            subclassMappings?.Invoke(data);

            // Indexer assignment means the same spectrum key appearing twice replaces the earlier
            // payload instead of throwing.
            spectra[spectrum] = data;
        }

        private void PrepareSpectrum(SpectrumDto dto, MeasurementService.Db.Data.Spectrum spectrum, Dictionary<MeasurementService.Db.Data.Spectrum, SpectrumDataDto> spectra)
        {
            PrepareSpectrum<SpectrumDto, SpectrumDataDto>(dto, spectrum, spectra);
        }

        private void PrepareSpectrum(SensorSpectrumDto dto, MeasurementService.Db.Data.Spectrum spectrum, Dictionary<MeasurementService.Db.Data.Spectrum, SpectrumDataDto> spectra)
        {
            // Sensor spectra also carry raw data: each channel becomes an array, and a null
            // RawData leaves RawJCampData null.
            PrepareSpectrum<SensorSpectrumDto, Models.SensorSpectrumDataDto>(dto, spectrum, spectra, (data) => data.RawJCampData = dto.RawData?.Select(c => c.ToArray()).ToList());
        }

        private Task AddSpectrumToBlobService(MeasurementService.Db.Data.Spectrum spectrum, SpectrumDataDto data)
        {
            // Measurement spectra go to the tenant's repository under SpectrumDataId, compressed as
            // SpectrumService reads them.
            return _blobRepositoryClient.PutBlob(data, BlobRepositoryService.Client.Repository.DefaultTenant, spectrum.SpectrumDataId, true);
        }

        /// <summary>
        /// Runs only when the DTO carries result matches. It then walks the mapped entity's matches
        /// and replaces each LibraryItem with the stored entity found by that item's Id.
        /// </summary>
        private void AddLibraryItemReferences(AddMeasurementDto addMeasurementDto, Measurement measurement, Dictionary<string, LibraryItemDto> libraryItemLookup)
        {
            if (addMeasurementDto.ResultEntry.Result.ResultMatches != null)
            {
                foreach (var match in measurement.Result.ResultMatches)
                {
                    match.LibraryItem = GetLibraryItem(match.LibraryItem.Id, libraryItemLookup);
                }
            }
        }

        /// <summary>
        /// The lookup holds only the library items listed in the same measurement DTO. Any other id
        /// gives a 400, which is not caught as InvalidStateException and so propagates unchanged; a
        /// known id is loaded read-write by id, library id and version.
        /// </summary>
        private MeasurementService.Db.Data.LibraryItem GetLibraryItem(string libraryItemId, Dictionary<string, LibraryItemDto> libraryItemLookup)
        {
            if (!libraryItemLookup.ContainsKey(libraryItemId))
            {
                throw BadRequestException($"The library item with id {libraryItemId} doesn't exist.");
            }

            return _libraryService.GetLibraryItem(libraryItemLookup[libraryItemId].Id, libraryItemLookup[libraryItemId].LibraryId, libraryItemLookup[libraryItemId].LibraryVersion, AccessMode.ReadWrite);
        }

        /// <summary>
        /// Each library item not yet stored under its id, library id and version is mapped, marked
        /// PartialMirror, has its processed spectrum queued and is added as a mirror. New and
        /// existing items alike enter the lookup.
        /// </summary>
        private Dictionary<string, LibraryItemDto> AddLibraryItems(AddMeasurementDto addMeasurementDto, Dictionary<MeasurementService.Db.Data.Spectrum, SpectrumDataDto> spectra)
        {
            var libraryItemLookup = new Dictionary<string, LibraryItemDto>();

            foreach (var libraryItemDto in addMeasurementDto.LibraryItems)
            {
                if (!_libraryService.LibraryItemExists(libraryItemDto.Id, libraryItemDto.LibraryId, libraryItemDto.LibraryVersion, AccessMode.ReadWrite))
                {
                    var libraryItem = Mapper.Map<MeasurementService.Db.Data.LibraryItem>(libraryItemDto);
                    
                    //adding mirrored library items
                    libraryItem.State = MeasurementService.Db.Data.LibraryItemState.PartialMirror;
                    _log.Info("Adding library item " + libraryItem.Id + " for library " + libraryItem.LibraryId + "/" + libraryItem.LibraryVersion + ".");
                    
                    PrepareSpectrum(libraryItemDto.MeasurementData.ProcessedSpectrum, libraryItem.MeasurementData.ProcessedSpectrum, spectra);

                    _libraryService.AddMirroredLibraryItem(libraryItem, GetUserName());
                }
                else
                {
                    _log.Info("Library item " + libraryItemDto.Id + " already exists for library " + libraryItemDto.LibraryId + "/" + libraryItemDto.LibraryVersion + ". Ignored.");
                }

                // The lookup is keyed by Id alone, so two items sharing an Id in different
                // libraries or versions leave only the last one.
                libraryItemLookup[libraryItemDto.Id] = libraryItemDto;
            }

            return libraryItemLookup;
        }

        /// <summary>
        /// Filter and sort column names go through MapColumn. An unknown orderBy or filter column
        /// throws a plain Exception, not a 400.
        /// </summary>
        [Route("list")]
        public MeasurementInfoListDto GetMeasurementInfoList(int fromIndex = 0, int length = Int32.MaxValue, string orderBy = "time", bool orderByDesc = false, string filter = null)
        {
            IQueryable<MeasurementService.Db.Data.Measurement> measurements = null;

            if (filter == null)
            {
                measurements = _measurementService.GetIndicatorMeasurements();
            }
            else
            {
                measurements = _measurementService.GetIndicatorMeasurementsWithFilter(filter, MapColumn);
            }

            // The count is taken before ordering and paging: with 50 matches, fromIndex 40 and
            // length 20, Count is 50 and 10 items are returned.
            var totalCount = measurements.Count();

            orderBy = MapColumn(orderBy);

            // String-based OrderBy over the property path that MapColumn produced.
            measurements = orderByDesc ?
                measurements.OrderByDescending(orderBy) :
                measurements.OrderBy(orderBy);

            // The default length of Int32.MaxValue returns every row from fromIndex onward.
            measurements = measurements.Skip(fromIndex).Take(length);

            var measurementInfos = Mapper.Map<IList<MeasurementInfoDto>>(measurements);

            return new MeasurementInfoListDto
            {
                Count = totalCount,
                Measurements = measurementInfos
            };
        }

        /// <summary>
        /// Maps API column names, matched case-sensitively, to entity property paths built with
        /// nameof; "quality" becomes "MeasurementData.ProcessedSpectrum.SignalStrength" and "tag"
        /// becomes "Tag".
        /// </summary>
        private string MapColumn(string column)
        {
            switch (column)
            {
                case "time":
                    column = $"{nameof(Db.Data.Measurement.MeasurementData)}.{nameof(MeasurementData.Time)}";
                    break;
                case "spectroscopist":
                    column = $"{nameof(Db.Data.Measurement.MeasurementData)}.{nameof(MeasurementData.Spectroscopist)}";
                    break;
                case "deviceSerialNumber":
                    column = $"{nameof(Db.Data.Measurement.MeasurementData)}.{nameof(MeasurementData.DeviceSerialNumber)}";
                    break;
                case "measurementType":
                    column = $"{nameof(Db.Data.Measurement.MeasurementData)}.{nameof(MeasurementData.MeasurementType)}";
                    break;
                case "sessionNo":
                    column = $"{nameof(Db.Data.Measurement.MeasurementData)}.{nameof(MeasurementData.SessionNo)}";
                    break;
                case "quality":
                    column = $"{nameof(Db.Data.Measurement.MeasurementData)}.{nameof(MeasurementData.ProcessedSpectrum)}.{nameof(MeasurementData.ProcessedSpectrum.SignalStrength)}";
                    break;
                case "tag":
                    column = $"{nameof(Db.Data.Measurement.Tag)}";
                    break;
                default:
                    throw new Exception($"Invalid column: {column}");
            }

            return column;
        }

        /// <summary>
        /// Only MeasurementData comes from the requested version. Matches, points and the default
        /// match come from the id-only overload, which loads by id without a version and can itself
        /// throw a 404.
        /// </summary>
        [Route("{measurementId}/{version}")]
        public async Task<MeasurementDetailsDto> GetMeasurement(string measurementId, int version)
        {
            var measurement = _measurementService.GetMeasurement(measurementId, version);

            if (measurement == null)
            {
                throw NotFoundException("Item not found.");
            }

            var measurementDetails = await GetMeasurement(measurement.Id);

            return new MeasurementDetailsDto
            {
                MeasurementData = Mapper.Map<MeasurementDto>(measurement),
                DefaultMatchLibraryItemId = measurementDetails.DefaultMatchLibraryItemId,
                Matches = measurementDetails.Matches,
                MatchPoints = measurementDetails.MatchPoints,
                MixturePoints = measurementDetails.MixturePoints,
                Points = measurementDetails.Points
            };
        }

        [Route("{measurementId}")]
        public async Task<MeasurementDetailsDto> GetMeasurement(string measurementId)
        {
            // Loads read-only together with the result library items, which the match spectrum
            // lookups below depend on.
            var measurement = _measurementService.GetMeasurementWithResultLibraryitem(measurementId, AccessMode.ReadOnly);

            if (measurement == null)
            {
                throw NotFoundException("Item not found.");
            }

            var processedSpectrumPoints = await _spectrumService.GetSpectrumPoints(measurement.MeasurementData.ProcessedSpectrum);
            // Match spectra are requested concurrently, and Task.WhenAll keeps them in
            // ResultMatches order, so MatchPoints[i] belongs to Matches[i]. A match without a
            // library item or measurement data passes null to the spectrum service.
            var matchPoints = await Task.WhenAll(measurement.Result.ResultMatches.Select(async match => await _spectrumService.GetSpectrumPoints(match.LibraryItem?.MeasurementData?.ProcessedSpectrum)));
            var mixturePoints = await _spectrumService.GetSpectrumPoints(measurement.Result.ScreenMixturesSpectrum);

            return new MeasurementDetailsDto
            {
                MeasurementData = Mapper.Map<MeasurementDto>(measurement),
                Points = processedSpectrumPoints,
                MatchPoints = matchPoints,
                MixturePoints = mixturePoints,
                Matches = Mapper.Map<IList<MeasurementResultMatchWithLibraryItemDto>>(measurement.Result.ResultMatches),
                DefaultMatchLibraryItemId = measurement.DefaultMatchLibraryItem?.Id,
            };
        }

        [Route("{measurementId}/full/{spectrumFormat}")]
        public async Task<MeasurementDto> GetFullMeasurement(string measurementId, SpectrumFormat spectrumFormat)
        {
            var measurement = _measurementService.GetMeasurement(measurementId, AccessMode.ReadOnly);

            if (measurement == null)
            {
                throw NotFoundException("Item not found.");
            }

            // The result may not be loaded with the measurement, so it is fetched separately
            // before mapping; mapping afterwards ensures data.Result reflects it.
            if (measurement.Result == null)
            {
                measurement.Result = _measurementService.GetMeasurementResult(measurementId, AccessMode.ReadOnly);
            }

            var data = Mapper.Map<MeasurementDto>(measurement);

            // Replaces the mapped spectra with data fetched in the requested format.
            data.ProcessedSpectrum = await _spectrumService.GetSpectrumData(measurement.MeasurementData.ProcessedSpectrum, spectrumFormat);
            data.Background = await _spectrumService.GetSensorSpectrumData(measurement.MeasurementData.Background, spectrumFormat);
            data.Foreground = await _spectrumService.GetSensorSpectrumData(measurement.MeasurementData.Foreground, spectrumFormat);

            // The result can still be null after the separate lookup; the mixtures spectrum is
            // filled only when it exists.
            if (measurement.Result != null)
            {
                data.Result.ScreenMixturesSpectrum = await _spectrumService.GetSpectrumData(measurement.Result.ScreenMixturesSpectrum, spectrumFormat);
            }

            return data;
        }

        [HttpGet]
        [Route("{measurementId}/processedSpectrum/{spectrumFormat}")]
        public async Task<SpectrumDto> GetProcessedSpectrum(string measurementId, SpectrumFormat spectrumFormat)
        {
            var measurement = _measurementService.GetMeasurement(measurementId, AccessMode.ReadOnly);

            if (measurement == null)
            {
                throw NotFoundException("Item not found.");
            }

            var processedSpectrum = await _spectrumService.GetSpectrumData(measurement.MeasurementData.ProcessedSpectrum, spectrumFormat);
            return processedSpectrum;
        }
    }
}
