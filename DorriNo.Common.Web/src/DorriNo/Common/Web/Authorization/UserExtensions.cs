/*
 * Role queries over a UserDto's Roles list, where each role pairs a name with a context. The
 * tenant-scoped checks compare the context exactly, while the system-wide checks match the role
 * name in any context.
 */
using System;
using System.Linq;

using AuthorizationService.Dto;

namespace DorriNo.Common.Web.Authorization
{
    public static class UserExtensions
    {
        /// <summary>
        /// Returns the context of the first role whose context is neither null nor "*". For
        /// contexts ["*", null, "t1", "t2"] it returns "t1", and it returns null when no role
        /// qualifies.
        /// </summary>
        public static string GetTenant(this UserDto user)
        {
            string tenant = null;
            
            foreach (var r in user.Roles)
            {
                tenant = r.Context;
                if (tenant == "*")
                {
                    tenant = null;
                }

                if (tenant != null)
                {
                    break;
                }
            }

            return tenant;
        }

        public static bool IsAdmin(this UserDto user, string context)
        {
            return user.Roles.Count(r => r.Name == "Admin" && r.Context == context) > 0;
        }

        public static bool IsUser(this UserDto user, string context)
        {
            return user.Roles.Count(r => r.Name == "User" && r.Context == context) > 0;
        }

        public static bool IsSystemAdmin(this UserDto user)
        {
            return user.Roles.Count(r => r.Name == "SystemAdmin") > 0;
        }

        public static bool IsSystemResource(this UserDto user)
        {
            return user.Roles.Count(r => r.Name == "SystemResource") > 0;
        }

        public static bool IsAny(this UserDto user, string context, params string[] roles)
        {
            // A role counts only when its name is in roles and its context equals context, so an
            // empty roles array always gives false.
            return user.Roles.Any(r => r.Context == context && Array.IndexOf(roles, r.Name) > -1);
        }
    }
}
