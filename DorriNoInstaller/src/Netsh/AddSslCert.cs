/*
 * Builds a netsh command binding the certificate thumbprint to HTTPS on all IPv4 addresses at the
 * port.
 */
namespace DorriNoInstaller.Netsh
{
    public class AddSslCert : NetshBaseCommand
    {
        private const string Args = @"http add sslcert ipport=0.0.0.0:{0} appid={{12345678-db90-4b66-8b01-88f7af2e36bf}} certhash={1}";

        public AddSslCert(string thumprint, int port) : base(string.Format(Args, port, thumprint))
        {
        }
    }
}
