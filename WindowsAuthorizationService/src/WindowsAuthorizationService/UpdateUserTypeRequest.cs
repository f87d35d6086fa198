/*
 * Request body naming a user by domain and name, plus the new type; all three fields are required.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace WindowsAuthorizationService
{
    public class UpdateUserTypeRequest
    {
        [Required]
        public string UserDomain { get; set; }

        [Required]
        public string UserName { get; set; }

        [Required]
        public UserType NewType { get; set; }
    }
}
