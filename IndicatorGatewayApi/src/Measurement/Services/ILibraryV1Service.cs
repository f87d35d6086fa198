/*
 * Fetches a library version's spectra file and its substance-information file as raw HTTP
 * responses, the second in a chosen indicator language, and posts library heads.
 */
using System.Net.Http;
using System.Threading.Tasks;
using NorviVia.Dto.Measurement;

namespace IndicatorGatewayApi.Measurement.Services
{
    public interface ILibraryV1Service
    {
        Task<HttpResponseMessage> GetSpectraFile(string libraryId, int libraryVersion);
        Task<HttpResponseMessage> GetSubstanceInformationFile(string libraryId, int libraryVersion,
            string indicatorLanguage);
        Task PostLibraryHeads(SpectralDbsDto dto);
    }
}
