/*
 * Reads an indicator's configuration by id and posts one with device info. RestEase attributes
 * bind the id to the path and the DTO to the body.
 */
using System.Threading.Tasks;
using RestEase;
using NorviVia.Dto.Indicator;

namespace IndicatorGatewayApi.Indicator.Services
{
    public interface IConfigurationV1Service
    {
        Task<IndicatorConfigurationV1Dto> Get([Path] string indicatorId);
        Task Post([Body] IndicatorConfigurationWithDeviceInfoV1Dto indicatorConfigurationDto);
    }
}
