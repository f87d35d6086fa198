/*
 * Receives measurements uploaded by indicators and forwards them to the measurement service.
 * AddMeasurement maps the result entry and fills in the device serial number from the indicator
 * API. It then builds one library item per substance information by pairing it with the result
 * match that has the same library item id. It posts that single measurement and only then stores
 * the raw upload text as a blob keyed by entry id. AddMeasurementIds is a mapped pass-through, and
 * AddMeasurementHeads is not supported.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using AutoMapper;
using BlobRepositoryService.Client;
using DorriNo.Common.Autofac;
using NorviVia.Dto.Measurement;
using MeasurementService.Dto;
using RalvoRix.Client;
using log4net;

namespace IndicatorGatewayApi.Measurement.Services.Internal
{
    [InstancePerRequest]
    internal class MeasurementV1Service : IMeasurementV1Service
    {
        private readonly IBlobRepositoryClient _blobRepositoryClient;
        private readonly MeasurementService.Client.IMeasurementApi _measurementApi;
        private readonly IIndicatorApi _indicatorApi;
        private readonly ILog _log;

        public MeasurementV1Service(IBlobRepositoryClient blobRepositoryClient, MeasurementService.Client.IMeasurementApi measurementApi, IIndicatorApi indicatorApi, ILog log)
        {
            _blobRepositoryClient = blobRepositoryClient;
            _measurementApi = measurementApi;
            _indicatorApi = indicatorApi;
            _log = log;
        }

        public async Task AddMeasurementIds(AddMeasurementIdsV1Dto addMeasurementIdsV1Dto)
        {
            var addMeasurementDto = Mapper.Map<AddMeasurementIdsDto>(addMeasurementIdsV1Dto);
            await _measurementApi.AddMeasurementIds(addMeasurementDto);
        }

        public Task AddMeasurementHeads(AddMeasurementsV1Dto addMeasurementsHeadV1)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// POST measurement
        /// </summary>
        public async Task AddMeasurement(AddMeasurementV1Dto measurementDto, string rawData) 
        {
            _log.Info($"Parsing measurement {measurementDto.ResultEntry.EntryId} from device {measurementDto.ResultEntry.Context.EntryInstrumentId}");

            var measurement = Mapper.Map<MeasurementDto>(measurementDto.ResultEntry);

            // This runs before any library items are built, so a missing device id or an unknown
            // device aborts the upload with nothing posted or stored.
            measurement.DeviceSerialNumber =
                await GetDeviceSerialNumber(measurement.DeviceId);

            var libraryItems = new List<LibraryItemDto>();

            // Without matches, the substance informations are ignored and the measurement is
            // posted with an empty library item list.
            if ( measurement?.Result.ResultMatches != null)
            {
                foreach (var substanceHandle in measurementDto.SubstanceInformations)
                {
                    var substanceData = Mapper.Map<SubstanceDataDto>(substanceHandle);

                    var libraryItemId = substanceHandle.EntrySubstanceBasicInfo.EntrySpectraIdList.FirstOrDefault();
                    // Drops the first four characters of the first spectra id, so a 12-character
                    // id yields its last 8, which must equal a match's LibraryItemId. An empty
                    // list gives null, and an id shorter than four characters throws.
                    libraryItemId = libraryItemId?.Substring(4);

                    var match = measurement.Result.ResultMatches.FirstOrDefault(m => m.LibraryItemId == libraryItemId);
                    // One unreferenced substance aborts the whole upload before anything is
                    // posted.
                    if (match == null)
                    {
                        throw new System.Exception("Substance information is not referenced from matches.");
                    }

                    var measurementData = new MeasurementDataDto
                    {
                        ProcessedSpectrum = match.ReferenceSpectrum
                    };

                    // The library version comes from the substance handle, while the library id
                    // and processed spectrum come from the match.
                    libraryItems.Add(new LibraryItemDto
                    {
                        Id = libraryItemId,
                        LibraryId = match.LibraryId,
                        LibraryVersion = substanceHandle.EntryVersion,
                        MeasurementData = measurementData,
                        SubstanceData = substanceData
                    });
                }
            }

            var measurements = new AddMeasurementDto
            {
                ResultEntry = measurement,
                LibraryItems = libraryItems
            };

            await _measurementApi.AddMeasurement(new AddMeasurementsDto { Measurements = new List<AddMeasurementDto> { measurements} });

            // The raw text is stored as UTF-16 bytes only after the measurement post succeeds, so
            // a blob failure leaves the measurement already posted.
            await _blobRepositoryClient.PutBlob(Encoding.Unicode.GetBytes(rawData), Repository.DefaultTenant, $"measurement/{measurementDto.ResultEntry.EntryId}/rawdata");

            return;
        }

        private async Task<string> GetDeviceSerialNumber(string deviceId)
        {
            if (deviceId == null) throw new System.Exception("DeviceID is missing.");
            try
            {
                var device = await _indicatorApi.Get(deviceId);

                return device.SerialNumber;
            }
            catch (HttpResponseException e)
            {
                // Only a 404 becomes DeviceNotFoundException; other HTTP failures are rethrown
                // with their original stack.
                if (e.Response.StatusCode == HttpStatusCode.NotFound)
                {
                    throw new DeviceNotFoundException(deviceId);
                }

                throw;
            }
        }
    }
}
