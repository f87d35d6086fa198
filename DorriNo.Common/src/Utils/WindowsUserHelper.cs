using System.Security.Principal;

namespace DorriNo.Common.Utils
{
    public static class WindowsUserHelper
    {
        /// <summary>
        /// True when the process runs with the local Administrators role.
        /// </summary>
        public static bool IsAdministrator()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
