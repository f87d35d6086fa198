using System;
using System.Threading.Tasks;
using System.Web.Http;
using DorriNo.Common.Web;
using IndicatorGatewayApi.Indicator.Services;
using IndicatorGatewayApi.Other;

namespace IndicatorGatewayApi.Indicator.Controllers
{
    /// <summary>
    /// Controller class for returning the raw calibrationdata send from the device.
    /// </summary>
    [RoutePrefix("api/factorycalibrations/v1")]
    public class FactoryCalibrationV1Controller : DorriNoApiController
    {
        private readonly IFactoryCalibrationV1Service _factoryCalibrationService;

        /// <summary>
        /// Constructor for FactoryCalibrationV1Controller.
        /// </summary>
        /// <param name="factoryCalibrationService"></param>
        public FactoryCalibrationV1Controller(IFactoryCalibrationV1Service factoryCalibrationService)
        {
            _factoryCalibrationService = factoryCalibrationService;
        }
        
        /// <summary>
        /// Endpoint used to fetch the calibration data from an indicator
        /// </summary>
        /// <param name="indicatorId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("indicator/{indicatorId}")]
        public async Task<IHttpActionResult> Get(string indicatorId)
        {
            return await SafeExecute(async () =>
            {
                var calibrationDto = await _factoryCalibrationService.Get(indicatorId);
                // Only the raw Data is returned, not the rest of the calibration DTO.
                return Ok(calibrationDto.Data);
            });
        }

        /// <summary>
        /// Endpoint used to set the calibration on an indicator
        /// 
        /// The contents of the calibration is sent as a raw string in the body of the request
        /// </summary>
        /// <param name="indicatorId"></param>
        /// <param name="calibrationTime"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("indicator/{indicatorId}")]
        [Audit("PostFactoryCalibration")]
        public async Task<IHttpActionResult> Post(string indicatorId, DateTime? calibrationTime = default)
        {
            // The body is read as a raw string instead of being model-bound, because the
            // calibration is sent as plain text.
            var data = await Request.Content.ReadAsStringAsync();

            // This check sits outside SafeExecute, so its catch blocks never turn the thrown
            // exception into a status code.
            if (string.IsNullOrWhiteSpace(data))
            {
                throw BadRequestException($"No factory calibration data present for indicator {indicatorId}");
            }

            return await SafeExecute(async () =>
            {
                // A missing calibrationTime is passed as default(DateTime), that is
                // DateTime.MinValue, not as null.
                await _factoryCalibrationService.Post(indicatorId, data, calibrationTime.GetValueOrDefault());
                return Ok();
            });
        }

        /// <summary>
        /// Used to wrap action execution in simple exception handling
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        private async Task<IHttpActionResult> SafeExecute(Func<Task<IHttpActionResult>> func)
        {
            try
            {
                return await func();
            }
            catch (HttpResponseException exception)
            {
                // Only the status code is kept; the response body of the exception is dropped.
                return StatusCode(exception.Response.StatusCode);
            }
            catch (Exception)
            {
                // Any other failure becomes a bare 500 with no details about the exception.
                return InternalServerError();
            }
        }
    }
}
