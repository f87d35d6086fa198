/*
 * Applies a status update to a command, found by its id, and reports the API version.
 */
using System.Threading.Tasks;
using NorviVia.Dto.Indicator;

namespace IndicatorGatewayApi.Indicator.Services
{
    public interface IIndicatorCommandV1Service
    {
        Task UpdateCommandStatus(string commandId, UpdateIndicatorCommandV1Dto updateIndicatorCommandV1Dto);
        string Version();
    }
}
