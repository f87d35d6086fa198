using System.Collections.Generic;

namespace AuthorizationService.Dto
{
    public class AuthenticationDto
    {
        public UserDto User { get; set; }

        /// <summary>
        /// Ids of the tenants the user may work in; "*" as the first one stands for all.
        /// </summary>
        public IEnumerable<string> Tenants { get; set; }

        public string Token { get; set; }
    }
}
