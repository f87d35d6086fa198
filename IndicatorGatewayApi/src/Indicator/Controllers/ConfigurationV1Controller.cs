using System.Threading.Tasks;
using System.Web.Http;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Validation;
using IndicatorGatewayApi.Indicator.Services;
using IndicatorGatewayApi.Other;
using NorviVia.Dto.Indicator;

namespace IndicatorGatewayApi.Indicator.Controllers
{
    /// <summary>
    ///     API controller for indicator configurations
    /// </summary>
    [RoutePrefix("api/configurations/v1")]
    public class ConfigurationV1Controller : DorriNoApiController, IConfigurationV1Service
    {
        /// <summary>
        /// The controller implements IConfigurationV1Service itself and hands every call straight
        /// to this injected instance.
        /// </summary>
        private readonly IConfigurationV1Service _configurationV1Service;

        /// <summary>
        /// Constructor for ConfigurationV1Controller.
        /// </summary>
        /// <param name="configurationV1Service"></param>
        public ConfigurationV1Controller(IConfigurationV1Service configurationV1Service)
        {
            _configurationV1Service = configurationV1Service;
        }

        /// <summary>
        /// Endpoint to retreive the current the configuration stored for the indicator
        /// </summary>
        /// <param name="indicatorId"></param>
        /// <returns></returns>
        [Route("indicator/{indicatorId}")]
        public Task<IndicatorConfigurationV1Dto> Get(string indicatorId)
        {
            // Unlike the factory calibration controller, nothing wraps this call. Exceptions from
            // the service reach the Web API pipeline unchanged.
            return _configurationV1Service.Get(indicatorId);
        }

        /// <summary>
        /// Endpoint used to change the configuration stored for the indicator
        /// </summary>
        /// <param name="indicatorConfigurationDto"></param>
        /// <returns></returns>
        [Route("")]
        [CheckModelForNull]
        [Audit("PostIndicatorConfiguration")]
        public Task Post(IndicatorConfigurationWithDeviceInfoV1Dto indicatorConfigurationDto)
        {
            // The DTO is forwarded as received; mapping to the service format happens inside the
            // service.
            return _configurationV1Service.Post(indicatorConfigurationDto);
        }
    }
}
