/*
 * One selectable user type, with its enum name and numeric value.
 */
using System.Web;

namespace WindowsAuthorizationService
{
    public class UserTypeVM
    {
        public string Name { get; set; }

        public int Value { get; set; }
    }
}
