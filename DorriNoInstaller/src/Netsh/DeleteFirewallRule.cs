/*
 * Builds a netsh advfirewall command deleting every rule with the given name, which is placed
 * inside double quotes.
 */
namespace DorriNoInstaller.Netsh
{
    public class DeleteFirewallRule : NetshBaseCommand
    {
        /// <summary>
        /// Remove the firewall rule.
        /// </summary>
        private const string Args = "advfirewall firewall delete rule name=\"{0}\"";

        public DeleteFirewallRule(string name) : base(string.Format(Args, name))
        {
        }
    }
}
