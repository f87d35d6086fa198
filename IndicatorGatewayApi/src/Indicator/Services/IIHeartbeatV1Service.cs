/*
 * Answers an indicator heartbeat with a response DTO and reports the API version it speaks.
 */
using System.Threading.Tasks;
using NorviVia.Dto.Indicator;

namespace IndicatorGatewayApi.Indicator.Services
{
    public interface IIHeartbeatV1Service
    {
        Task<HeartbeatResponseV1Dto> Heartbeat(HeartbeatV1Dto heartbeatV1Dto);
        string Version();
    }
}
