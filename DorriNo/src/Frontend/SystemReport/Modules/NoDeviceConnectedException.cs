/*
 * Declares an exception type that carries only what it inherits from Exception, so callers can
 * catch it by type.
 */
using System;

namespace DorriNo.StandaloneApp.Frontend.SystemReport.Modules
{
    public class NoDeviceConnectedException : Exception
    {
    }
}
