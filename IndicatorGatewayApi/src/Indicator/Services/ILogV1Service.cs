/*
 * Stores a log entry for an indicator and attaches raw debug bytes to a given log entry.
 */
using System.Threading.Tasks;
using NorviVia.Dto.Indicator;

namespace IndicatorGatewayApi.Indicator.Services
{
    public interface ILogV1Service
    {
        Task Post(string indicatorId, NewLogV1Dto newLogV1);
        Task PostDebug(string indicatorId, string logId, byte[] bytes);
    }
}
