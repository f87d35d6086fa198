/*
 * Backs the library endpoints. The two file downloads forward the library id and version straight
 * to the measurement service's library API and return its raw HTTP response unchanged. Library
 * heads reported by an indicator are mapped and sent to the indicator library API as that
 * indicator's state.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using AutoMapper;
using DorriNo.Common.Autofac;
using MeasurementService.Client;
using NorviVia.Dto.Measurement;
using RalvoRix.Client;
using RalvoRix.Dto;

namespace IndicatorGatewayApi.Measurement.Services.Internal
{
    [InstancePerRequest]
    internal class LibraryV1Service : ILibraryV1Service
    {
        private readonly MeasurementService.Client.ILibraryApi _libraryApi;
        private readonly IIndicatorLibraryApi _indicatorLibraryApi;

        public LibraryV1Service(MeasurementService.Client.ILibraryApi libraryApi, IIndicatorLibraryApi indicatorLibraryApi)
        {
            _libraryApi = libraryApi;
            _indicatorLibraryApi = indicatorLibraryApi;
        }

        public async Task<HttpResponseMessage> GetSpectraFile(string libraryId, int libraryVersion)
        {
            return await _libraryApi.GetSpectraFile(libraryId, libraryVersion);
        }

        public async Task<HttpResponseMessage> GetSubstanceInformationFile(string libraryId, int libraryVersion, string indicatorLanguage)
        {
            // The indicator language is passed on exactly as received, without going through
            // LanguageConverter.
            return await _libraryApi.GetSubstanceInformationFile(libraryId, libraryVersion, indicatorLanguage);
        }

        /// <summary>
        /// Update library heads.
        /// </summary>
        public async Task PostLibraryHeads(SpectralDbsDto dto)
        {
            // Uses the static mapper, so it fails unless MapperConfig.Configure ran at startup.
            var heads = Mapper.Map<IList<LibraryOnIndicatorDto>>(dto.SpectralDbs);
            await _indicatorLibraryApi.UpdateState(dto.IndicatorId, heads);
        }
    }
}
