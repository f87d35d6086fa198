using System.Collections.Generic;
using System.Web.Http;
using WindowsAuthorizationService.Repositories;
using WindowsAuthorizationService.Services;

namespace WindowsAuthorizationService.Controllers
{
    /// <summary>A controller for obtaining users history</summary>
    /// This controller inherits ApiController
    [RoutePrefix("api/UsersHistory")]
    public class UsersHistoryController : ApiController
    {
        /// <summary>Variable containing the users history repository with the database gateway</summary>
        private UsersHistoryRepository usersHistoryRepository;

        /// <summary>Public builder of the controller</summary>
        public UsersHistoryController()
        {
            // Each controller instance gets its own repository.
            usersHistoryRepository = new UsersHistoryRepository();
        }
        
        /// <summary>Gets a user history</summary>
        /// <param name="domain">The domain of the user to get history for</param>
        /// <param name="name">The name of the user to get history for</param>
        /// <returns>The history for a requested user</returns>
        [HttpGet]
        [Route("GetUserHistory")]
        public List<UserHistoryVM> GetUserHistory(string domain, string name)
        {
            // Web API binds domain and name from the query string, and they go to the repository
            // unchecked.
            return usersHistoryRepository.GetUserHistory(domain, name);
        }

        /// <summary>Gets all registrated users history</summary>
        /// <returns>All registrated users</returns>
        [HttpGet]
        [Route("GetUsersHistory")]
        public List<UserHistoryVM> GetUsersHistory()
        {
            // Returns the history of every user in one list, with no filter or paging.
            return usersHistoryRepository.GetUsersHistory();
        }
    }
}
