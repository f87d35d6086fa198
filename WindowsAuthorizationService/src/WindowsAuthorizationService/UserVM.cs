/*
 * Full client view of a user that adds its type and state date to LiteUserVM; IsActive, IsAdmin
 * and TypeName are computed from Type.
 */
using System;
using System.Web;

namespace WindowsAuthorizationService
{
    public class UserVM : LiteUserVM
    {
        public bool IsActive => Type.IsActive();

        public bool IsAdmin => Type.IsAdmin();

        public string StateValidFrom { get; set; }

        public UserType Type { get; set; }

        public string TypeName
        {
            get
            {
                return Type.ToString();
            }
        }

        public int Version { get; set; }
    }
}
