/*
 * Declares RestEase calls for user lookup, creation, updates, password changes and role
 * assignment. Depending on the call, the route addresses a user by integer id or by name.
 */
using AuthorizationService.Dto;
using RestEase;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AuthorizationService.Client
{
    public interface IUserApi
    {
        /// <summary>
        /// UserType defaults to UserType.User and roleName to null, so callers must supply only
        /// roleContext.
        /// </summary>
        [Get("/api/users")]
        Task<IEnumerable<UserDto>> GetUsers([Query("rolecontext")] string roleContext, [Query("usertype")] UserType userType = UserType.User, [Query("rolename")] string roleName = null);

        [Get("/api/users/{userId}")]
        Task<UserDto> GetUser([Path] int userId);

        [Get("/api/users/{userName}")]
        Task<UserDto> GetUser([Path] string userName);

        [Get("/api/users/{userName}/check")]
        Task<bool> CheckUser([Path] string userName);

        [Post("/api/users")]
        Task<UserDto> AddUser([Body] UserDto user, [Query("password")] string password);

        [Put("/api/users/{userId}")]
        Task UpdateUser([Path] int userId, [Body] UserDto user);

        [Put("/api/users/{user}/password")]
        Task UpdatePassword([Path] string user, [Query("oldPassword")] string oldPassword, [Query("newPassword")] string newPassword);

        /// <summary>
        /// Unlike UpdatePassword, this takes a confirmation token in the route and no old password.
        /// </summary>
        [Put("/api/users/{user}/password/{confirmationToken}")]
        Task UpdatePasswordWithConfirmationToken([Path] string user, [Path] string confirmationToken, [Query("newPassword")] string newPassword);

        /// <summary>
        /// Role ids go in the request body, and RemoveRoles uses the same route and body shape with
        /// DELETE.
        /// </summary>
        [Post("/api/users/{userId}/roles")]
        Task AddRoles([Path] int userId, [Body] IEnumerable<int> roleIds);

        [Delete("/api/users/{userId}/roles")]
        Task RemoveRoles([Path] int userId, [Body] IEnumerable<int> roleIds);
    }
}
