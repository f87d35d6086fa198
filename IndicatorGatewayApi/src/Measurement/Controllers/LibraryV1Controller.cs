/*
 * Exposes library files and library head uploads over HTTP and leaves all the work to the library
 * service. The two GET actions return the service's HttpResponseMessage as is. They turn a
 * FileNotFoundException into a not-found error built from its message, and every other exception
 * passes through unchanged.
 */
using DorriNo.Common.Web;
using IndicatorGatewayApi.Measurement.Services;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using IndicatorGatewayApi.Other;
using NorviVia.Dto.Measurement;

namespace IndicatorGatewayApi.Measurement.Controllers
{
    [RoutePrefix("api/libraries/v1")]
    public class LibraryV1Controller : DorriNoApiController
    {
        private readonly ILibraryV1Service _libraryV1Service;

        public LibraryV1Controller(ILibraryV1Service libraryV1Service)
        {
            _libraryV1Service = libraryV1Service;
        }

        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/spectra")]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        public async Task<HttpResponseMessage> GetSpectraFile(string libraryId, int libraryVersion)
        {
            try
            {
                return await _libraryV1Service.GetSpectraFile(libraryId, libraryVersion);
            }
            catch (System.IO.FileNotFoundException e)
            {
                // The base controller helper builds the exception and it is thrown here, so only
                // the missing-file case becomes not found.
                throw NotFoundException(e.Message);
            }
        }

        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/substance")]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        public async Task<HttpResponseMessage> GetSubstanceInformationFile(string libraryId, int libraryVersion, string language)
        {
            try
            {
                return await _libraryV1Service.GetSubstanceInformationFile(libraryId, libraryVersion, language);
            }
            catch (System.IO.FileNotFoundException e)
            {
                throw NotFoundException(e.Message);
            }
        }


        /// <summary>
        /// Uploads new library heads
        /// </summary>
        [HttpPost]
        [Route("spectra/heads")]
        [Audit]
        public async Task PostLibraryHeads(SpectralDbsDto dto)
        {
            // The action carries the Audit attribute but no model validation attributes, so the
            // DTO reaches the service exactly as bound.
            await _libraryV1Service.PostLibraryHeads(dto);
        }

    }
}
