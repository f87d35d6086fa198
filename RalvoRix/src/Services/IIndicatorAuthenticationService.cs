/*
 * Contract that asynchronously authenticates an indicator by id and password and returns an
 * IndicatorAuthentication.
 */
using System.Threading.Tasks;
using RalvoRix.Controllers;

namespace RalvoRix.Services
{
    public interface IIndicatorAuthenticationService
    {
        Task<IndicatorAuthentication> Authenticate(string indicatorId, string password);
    }
}
