/*
 * A Windows account as read from the machine or the current process.
 */
namespace WindowsAuthorizationService
{
    public class WindowsUser
    {
        public string SID { get; set; }

        public string Name { get; set; }

        public string Domain { get; set; }

        public bool IsActive { get; set; }

    }
}
