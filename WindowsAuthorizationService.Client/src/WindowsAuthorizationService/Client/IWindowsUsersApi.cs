/*
 * Declares the Windows users service's HTTP calls as a RestEase interface; RestEase builds the
 * implementation at runtime from each attribute's verb and relative path. Reads return users, user
 * types, the current user and history, while the two PUT calls trigger updates.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using RestEase;

namespace WindowsAuthorizationService.Client
{
    public interface IWindowsUsersApi
    {
        [Get("/api/users/GetDorriNoUsers")]
        Task<List<UserVM>> GetDorriNoUsers();

        [Get("/api/users/GetDorriNoUserTypes")]
        Task<List<UserTypeVM>> GetDorriNoUserTypes();

        [Get("/api/users/GetCurrentDorriNoUser")]
        Task<UserVM> GetCurrentDorriNoUser();

        /// <summary>
        /// RestEase sends parameters bound to neither the path nor the body, here domain and name,
        /// as query-string values.
        /// </summary>
        [Get("api/UsersHistory/GetUserHistory")]
        Task<List<UserHistoryVM>> GetUsersHistory(string domain, string name);

        [Get("api/UsersHistory/GetUsersHistory")]
        Task<List<UserHistoryVM>> GetUsersHistory();

        /// <summary>
        /// Sends no body, so the request carries only the verb and path.
        /// </summary>
        [Put("/api/users/UpdateDorriNoUsers")]
        Task<HttpStatusCode> UpdateDorriNoUsers();

        /// <summary>
        /// The request object is serialized into the PUT body.
        /// </summary>
        [Put("/api/users/UpdateDorriNoUserType")]
        Task<HttpStatusCode> UpdateDorriNoUserType([Body] UpdateUserTypeRequest request);
    }
}
