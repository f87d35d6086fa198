/*
 * Runs as a Windows service that applies a fixed static address and connection name to matching
 * network adapters, once at start and again whenever the system reports a network address change.
 * The work is delegated to NetworkConfigurator.ConfigureIndicators, and any exception from it is
 * logged instead of stopping the service.
 */
using log4net;
using System;
using System.Net.NetworkInformation;
using System.ServiceProcess;

namespace NorriTor
{
    public partial class ConfiguratorService : ServiceBase
    {
        readonly ILog log;

        public ConfiguratorService()
        {
            this.InitializeComponent();
            this.log = LogManager.GetLogger(typeof(Program));
        }

        protected override void OnStart(string[] args)
        {
            log.Info("Listening for address changes");
            // Subscribing before the first setup means a change raised during that setup still
            // triggers another pass.
            NetworkChange.NetworkAddressChanged += this.AddressChangedCallback;
            this.SetupNetworkCard();
        }

        protected override void OnStop()
        {
            NetworkChange.NetworkAddressChanged -= this.AddressChangedCallback;
        }

        private void AddressChangedCallback(object sender, EventArgs e)
        {
            this.SetupNetworkCard();
        }

        private void SetupNetworkCard()
        {
            var name = Rebranding.IndicatorName;
            var ipAddress = "192.168.137.1";
            var subnetMask = "255.255.0.0";
            try
            {
                // A null gateway makes ConfigureNetwork skip the SetGateways step.
                NetworkConfigurator.ConfigureIndicators(name, ipAddress, subnetMask, null);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }
    }
}
