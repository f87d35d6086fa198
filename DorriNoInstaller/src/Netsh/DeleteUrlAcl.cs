namespace DorriNoInstaller.Netsh
{
    public class DeleteUrlAcl : NetshBaseCommand
    {
        private const string Args = "http delete urlacl url=https://*:{0}/";

        /// <summary>
        /// The URL must match AddUrlAcl exactly, including the trailing slash.
        /// </summary>
        public DeleteUrlAcl(int port) : base(string.Format(Args, port))
        {
        }
    }
}
