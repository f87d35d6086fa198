/*
 * A single shared firmware check that reports no updates for any version string.
 */
using DorriNo.Common.Autofac;

namespace RalvoRix.Services.Private
{
	[SingleInstance]
	internal class DummyFirmwareCheckService : IFirmwareCheckService
	{
		bool IFirmwareCheckService.HasUpdates(string version)
		{
			return false;
		}
	}
}
