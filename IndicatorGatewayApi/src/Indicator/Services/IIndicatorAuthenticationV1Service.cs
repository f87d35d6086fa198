/*
 * Checks an indicator's id and password, returning an authentication DTO, and reports the API
 * version.
 */
using System.Threading.Tasks;
using NorviVia.Dto.Indicator;

namespace IndicatorGatewayApi.Indicator.Services
{
    public interface IIndicatorAuthenticationV1Service
    {
        Task<AuthenticationV1Dto> Authenticate(string indicatorId, string password);
        string Version();
    }
}
