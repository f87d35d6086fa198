/*
 * Finds enabled network adapters through WMI, keeps those whose device id, caption and driver
 * service name all match the constants below, and applies a static IP, subnet mask, optional
 * gateway and connection name to each. ConfigureIndicators drives the flow: EnumerateWIN32Adapters
 * runs a WQL query and hands each result to a callback. That callback filters with IsIndicator,
 * updates every related Win32_NetworkAdapterConfiguration through ConfigureNetwork, then renames
 * the adapter with TrySetName unless its connection name already starts with the wanted name.
 * Nonzero return codes from EnableStatic and SetGateways are logged, not thrown.
 */
using log4net;
using System;
using System.Linq;
using System.Management;

namespace NorriTor
{
    public class NetworkConfigurator
    {
        const string NETWORK_ADAPTER = "Win32_NetworkAdapter";
        /// <summary>
        /// Because TrySetName pre-increments its counter, suffixes run from 1 to MAX_TRIES - 1,
        /// which is at most 999 attempts.
        /// </summary>
        internal const int MAX_TRIES = 1000;
        /// <summary>
        /// Compared with the start of the second backslash-separated segment of PNPDeviceID in
        /// IsCorrectHardware.
        /// </summary>
        internal const string IndicatorHardwareId = "VID_05E8&PID_A4A1";
        internal const string IndicatorCaption = "Remote NDIS";
        internal const string IndicatorServiceName = "usbrndis6";

        /// <summary>
        /// The query text is built as "SELECT * FROM type query", so query must be a complete
        /// clause such as a WHERE condition. A null query leaves only a trailing space. A null
        /// action just walks the results.
        /// </summary>
        private static void EnumerateWIN32Adapters(string type, Action<ManagementObject> action, string query = null)
        {
            using (var searcher = new ManagementObjectSearcher("root\\CIMV2", $"SELECT * FROM {type} {query}"))
            {
                foreach (var name in searcher.Get())
                {
                    action?.Invoke(name as ManagementObject);
                }
            }
        }

        public static void ConfigureIndicators(string name, string ipAddress, string subnetMask, string gateway)
        {
            var log = LogManager.GetLogger(typeof(NetworkConfigurator));
            EnumerateWIN32Adapters(NETWORK_ADAPTER, (ManagementObject networkAdapter) =>
            {
                // Adapters that fail any identity check are logged at debug level and left
                // untouched.
                if (!networkAdapter.IsIndicator())
                {
                    log.Debug($"Not a indicator ({networkAdapter.Properties["Caption"]?.Value as string}), ignoring");
                    return;
                }

                // GetRelated yields the configuration objects tied to this adapter, and each of
                // them receives the address settings.
                networkAdapter.GetRelated("Win32_NetworkAdapterConfiguration").ConfigureNetwork(ipAddress, subnetMask, gateway, log);

                // The prefix check lets an adapter already named "name (3)" by an earlier pass
                // skip renaming.
                if (!networkAdapter.IsNameConfigured(name))
                {
                    networkAdapter.TrySetName(name, log);
                }
            }, "WHERE NetEnabled = true");
        }
    }

    internal static class Extensions
    {
        /// <summary>
        /// Tries "name (1)", then "name (2)" and so on, moving to the next suffix after each
        /// COMException. It stops at the first success, or silently once the limit is reached.
        /// Other exception types propagate to the caller.
        /// </summary>
        internal static void TrySetName(this ManagementObject adapter, string name, ILog log)
        {
            var tryCount = 0;
            while (++tryCount < NetworkConfigurator.MAX_TRIES)
            {
                try
                {
                    adapter.SetName($"{name} ({tryCount})", log);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    log.Debug(ex);
                    continue;
                }

                break;
            }
        }

        /// <summary>
        /// Setting the property only changes the local copy; Put writes the new NetConnectionID
        /// back through WMI.
        /// </summary>
        internal static void SetName(this ManagementObject adapter, string name, ILog log)
        {
            var caption = adapter.Properties["Caption"]?.Value as string ?? "";
            log.Info($"Setting name of {caption} to {name}");
            adapter.Properties["NetConnectionID"].Value = name;
            adapter.Put();
        }

        internal static bool IsIndicator(this ManagementObject adapter)
        {
            // Null property values become empty strings, so the checks below fail instead of
            // throwing.
            var serviceName = adapter.Properties["ServiceName"]?.Value as string ?? "";
            var pnpId = adapter.Properties["PNPDeviceID"]?.Value as string ?? "";
            var caption = adapter.Properties["Caption"]?.Value as string ?? "";
            // All three must hold: the hardware id prefix, a caption containing IndicatorCaption,
            // and an exact service-name match.
            return pnpId.IsCorrectHardware() && caption.Contains(NetworkConfigurator.IndicatorCaption) && serviceName == NetworkConfigurator.IndicatorServiceName;
        }

        internal static bool IsCorrectHardware(this string hardwareId)
        {
            // For an id "A\B\C" this yields three segments and tests B. An id without a backslash
            // gives one segment and returns false. StartsWith lets B carry extra text after the
            // constant.
            var ids = hardwareId?.Split('\\') ?? new string[0];
            return ids.Length >= 2 && ids[1].StartsWith(NetworkConfigurator.IndicatorHardwareId);
        }

        internal static bool IsNameConfigured(this ManagementObject adapter, string name)
        {
            // This is a prefix match, so "name (2)" counts as configured for name. A null value is
            // treated as empty, which matches only an empty name.
            return (adapter.Properties["NetConnectionID"]?.Value as string ?? "").StartsWith(name);
        }

        /// <summary>
        /// EnableStatic is called only when the address list does not already contain ipAddress, so
        /// repeated address-change events do not reapply the same address. SetGateways runs
        /// whenever gateway is non-empty, independent of that check.
        /// </summary>
        internal static void ConfigureNetwork(this ManagementObjectCollection configurations, string ipAddress, string subnetMask, string gateway, ILog log)
        {
            foreach (ManagementObject configuration in configurations)
            {
                var caption = configuration.Properties["Caption"]?.Value as string ?? "";
                if ((configuration.Properties["IPAddress"]?.Value as string[] ?? new string[0])
                    .Contains(ipAddress))
                {
                    log.Debug($"IP on {caption} is already {ipAddress}");
                }
                else
                {
                    log.Info($"Setting IP on {caption} to {ipAddress}");
                    using (var newIP = configuration.GetMethodParameters("EnableStatic"))
                    {
                        // With both values empty, no call is made at all. Otherwise only the
                        // non-empty values are filled in, and the other parameter is left unset.
                        if (!string.IsNullOrEmpty(ipAddress) || !string.IsNullOrEmpty(subnetMask))
                        {
                            if (!string.IsNullOrEmpty(ipAddress))
                            {
                                newIP["IPAddress"] = new[] { ipAddress };
                            }
                            if (!string.IsNullOrEmpty(subnetMask))
                            {
                                newIP["SubnetMask"] = new[] { subnetMask };
                            }
                            CheckReturnValue(configuration.InvokeMethod("EnableStatic", newIP, null), log);
                        }
                    }
                }

                if (!string.IsNullOrEmpty(gateway))
                {
                    using (var newGateway = configuration.GetMethodParameters("SetGateways"))
                    {
                        newGateway["DefaultIPGateway"] = new[] { gateway };
                        // Pairs a metric of 1 with the single gateway entry.
                        newGateway["GatewayCostMetric"] = new[] { 1 };
                        CheckReturnValue(configuration.InvokeMethod("SetGateways", newGateway, null), log);
                    }
                }
            }
        }

        /// <summary>
        /// A ReturnValue of 0 means success for these WMI methods. Any other code is logged as an
        /// error, and processing continues with the next configuration.
        /// </summary>
        private static void CheckReturnValue(ManagementBaseObject ret, ILog log)
        {
            var returnValue = Convert.ToUInt32(ret.Properties["ReturnValue"].Value);

            if (returnValue != 0)
            {
                log.Error($"Return Value: {returnValue}");
            }
        }
    }
}
