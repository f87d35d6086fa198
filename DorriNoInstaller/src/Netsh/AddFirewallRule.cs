namespace DorriNoInstaller.Netsh
{
    /// <summary>
    /// Opens an inbound TCP port under a named rule. The name is what DeleteFirewallRule later
    /// matches on.
    /// </summary>
    public class AddFirewallRule : NetshBaseCommand
    {
        /// <summary>
        /// Add the firewall rule.
        /// To view the new rule vist WindowsFirewall -> Advanced Settings -> Inbound Rules
        /// </summary>
        private const string Args = "advfirewall firewall add rule name=\"{0}\" dir=in action=allow protocol=TCP localport={1}";

        public AddFirewallRule(string name, int port) : base(string.Format(Args, name, port))
        {
        }
    }
}
