namespace DorriNoInstaller.Netsh
{
    public class AddUrlAcl : NetshBaseCommand
    {
        private const string Args = "http add urlacl url=https://*:{0}/ sddl=D:(A;;GX;;;S-1-1-0)";

        /// <summary>
        /// Reserves the HTTPS prefix for the given port on any host name.
        /// </summary>
        public AddUrlAcl(int port) : base(string.Format(Args, port))
        {
        }
    }
}
