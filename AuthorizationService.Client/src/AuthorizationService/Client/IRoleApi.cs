/*
 * Declares RestEase calls to read, list, add and delete roles by integer id.
 */
using AuthorizationService.Dto;
using RestEase;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AuthorizationService.Client
{
    public interface IRoleApi
    {
        [Get("/api/roles/{id}")]
        Task<RoleDto> GetRole([Path] int id);

        /// <summary>
        /// An unnamed [Query] takes the parameter name, so context is sent as the context query
        /// value.
        /// </summary>
        [Get("/api/roles/")]
        Task<IEnumerable<RoleDto>> GetRoles([Query] string context = null);

        [Post("/api/roles/")]
        Task AddRole([Body] RoleDto role);

        [Post("/api/roles/{id}")]
        Task DeleteRole([Path] int id);
    }
}
