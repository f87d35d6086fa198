/*
 * Exposes a single GET endpoint that authenticates an indicator by id and password. It returns the
 * resulting token and tenant id mapped to a DTO.
 */
using AutoMapper;
using DorriNo.Common.Web;
using RalvoRix.Services;
using System;
using System.Threading.Tasks;
using System.Web.Http;

namespace RalvoRix.Controllers
{
    [RoutePrefix("api/authentication")]
    public class IndicatorAuthenticationController : DorriNoApiController
    {
        private readonly IIndicatorAuthenticationService indicatorAuthenticationService;

        public IndicatorAuthenticationController(IIndicatorAuthenticationService indicatorAuthenticationService)
        {
            this.indicatorAuthenticationService = indicatorAuthenticationService;
        }

        [HttpGet]
        [Route("authenticate/{indicatorId}")]
        public async Task<Dto.IndicatorAuthenticationDto> Authenticate(string indicatorId, string password)
        {
            // Only an UnauthorizedAccessException from the service becomes an unauthorized
            // response, carrying the exception's message. Any other exception propagates
            // unchanged.
            try
            {
                IndicatorAuthentication response = await indicatorAuthenticationService.Authenticate(indicatorId, password);

                return Mapper.Map<Dto.IndicatorAuthenticationDto>(response);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw UnauthorizedException(ex.Message);
            }
        }
    }
}
