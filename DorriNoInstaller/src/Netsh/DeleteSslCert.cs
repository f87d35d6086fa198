namespace DorriNoInstaller.Netsh
{
    public class DeleteSslCert : NetshBaseCommand
    {
        private const string Args = @"http delete sslcert ipport=0.0.0.0:{0}";

        /// <summary>
        /// Removes the binding for this port on all IPv4 addresses, whatever certificate it used.
        /// </summary>
        public DeleteSslCert(int port) : base(string.Format(Args, port))
        {
        }
    }
}
