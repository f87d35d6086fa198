/*
 * Raised when the indicator API answers 404 for a device; it carries the requested id.
 */
using System;

namespace IndicatorGatewayApi.Measurement.Services
{
    internal class DeviceNotFoundException : Exception
    {
        public DeviceNotFoundException(string deviceId)
        {
            DeviceId = deviceId;
        }

        public string DeviceId { get; }
    }
}
