/*
 * A user's profile as passed between services. It also holds the tenant the user is working in
 * now, the kind of account, and the assigned roles, each with the tenant it is held in.
 */
using System.Collections.Generic;

namespace AuthorizationService.Dto
{
    public class UserDto
    {
        public int Id { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string Organization { get; set; }

        public string Title { get; set; }

        public string CurrentTenant { get; set; }

        public UserType Type { get; set; }

        public IEnumerable<UserRoleDto> Roles { get; set; }
    }
}
