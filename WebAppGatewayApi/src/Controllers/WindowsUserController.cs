/*
 * Forwards Windows user queries and updates under api/WindowsUser to the injected Windows users
 * client. Every action wraps its single client call in the same try/catch. If the client throws an
 * HttpResponseException, that exception is replaced by the one built by the inherited
 * UnauthorizedException helper with the message "Unauthorized.", whatever status the original
 * carried. Other exception types pass through untouched. The logger and app properties are stored,
 * but none of these actions reads them.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using DorriNo.Common.Web;
using ConfigurationService.Client;
using log4net;
using Swashbuckle.Swagger.Annotations;
using WindowsAuthorizationService;
using WindowsAuthorizationService.Client;

namespace WebAppGatewayApi.Controllers
{
    [RoutePrefix("api/WindowsUser")]
    public class WindowsUserController : DorriNoApiController
    {
        private readonly AppPropertiesBase _appProperties;
        private readonly ILog _log;
        private readonly IWindowsUsersApi _windowsUsersApi;

        public WindowsUserController(
            IWindowsUsersApi windowsUsersApi,
            ILog log,
            AppPropertiesBase appProperties)
        {
            _windowsUsersApi = windowsUsersApi;
            _log = log;
            _appProperties = appProperties;
        }

        [HttpGet]
        [Route("GetDorriNoUsers")]
        public async Task<List<UserVM>> GetDorriNoUsers()
        {
            // This is declared outside the try so it can be returned after the catch. Because the
            // catch always throws, the variable is definitely assigned when the return is reached.
            List<UserVM> dorriNoUsers;

            try
            {
                dorriNoUsers = await _windowsUsersApi.GetDorriNoUsers();
            }
            catch (HttpResponseException)
            {
                // The original exception and its response are discarded here, so the caller only
                // ever sees the helper's exception.
                throw UnauthorizedException($"Unauthorized.");
            }

            return dorriNoUsers;
        }

        [HttpGet]
        [Route("GetDorriNoUserTypes")]
        public async Task<List<UserTypeVM>> GetDorriNoUserTypes()
        {
            List<UserTypeVM> dorriNoUserTypes;

            try
            {
                dorriNoUserTypes = await _windowsUsersApi.GetDorriNoUserTypes();
            }
            catch (HttpResponseException)
            {
                throw UnauthorizedException($"Unauthorized.");
            }

            return dorriNoUserTypes;
        }

        [HttpGet]
        [Route("GetCurrentDorriNoUser")]
        public async Task<UserVM> GetCurrentDorriNoUser()
        {
            UserVM dorriNoUser;

            try
            {
                dorriNoUser = await _windowsUsersApi.GetCurrentDorriNoUser();
            }
            catch (HttpResponseException)
            {
                throw UnauthorizedException($"Unauthorized.");
            }

            return dorriNoUser;
        }

        [HttpPut]
        [Route("UpdateDorriNoUsers")]
        public async Task<HttpStatusCode> UpdateDorriNoUsers()
        {
            try
            {
                // The client's HttpStatusCode is returned as the serialized body value of this
                // response, not as this response's own HTTP status.
                return await _windowsUsersApi.UpdateDorriNoUsers();
            }
            catch (HttpResponseException)
            {
                throw UnauthorizedException($"Unauthorized.");
            }
        }

        [HttpPut]
        [Route("UpdateDorriNoUserType")]
        public async Task<HttpStatusCode> UpdateDorriNoUserType(UpdateUserTypeRequest request)
        {
            try
            {
                return await _windowsUsersApi.UpdateDorriNoUserType(request);
            }
            catch (HttpResponseException)
            {
                throw UnauthorizedException($"Unauthorized.");
            }
        }

        [HttpGet]
        [Route("GetUserHistory")]
        public async Task<List<UserHistoryVM>> GetUsersHistory(string domain, string name)
        {
            List<UserHistoryVM> usersHistory;

            try
            {
                usersHistory = await _windowsUsersApi.GetUsersHistory(domain, name);
            }
            catch (HttpResponseException)
            {
                throw UnauthorizedException($"Unauthorized.");
            }

            return usersHistory;
        }

        [HttpGet]
        [Route("GetUsersHistory")]
        public async Task<List<UserHistoryVM>> GetUsersHistory()
        {
            List<UserHistoryVM> usersHistory;

            try
            {
                usersHistory = await _windowsUsersApi.GetUsersHistory();
            }
            catch (HttpResponseException)
            {
                throw UnauthorizedException($"Unauthorized.");
            }

            return usersHistory;
        }
    }
}
