/*
 * Ranks user types by numeric value: a value of 1 or more is active, and 2 or more is also admin.
 */
using System.Web;

namespace WindowsAuthorizationService
{
    static class UserTypeExtensions
    {
        public static bool IsActive(this UserType userType)
        {
            return (int)userType >= 1;
        }

        public static bool IsAdmin(this UserType userType)
        { 
            return (int)userType >= 2;    
        }
    }
}
