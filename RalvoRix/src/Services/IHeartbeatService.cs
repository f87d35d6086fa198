/*
 * Contract for recording heartbeats and command-processing heartbeats, looking a heartbeat up by
 * indicator id or IP address, and checking whether an indicator is online.
 */
using RalvoRix.Db.Data;

namespace RalvoRix.Services
{
	public interface IHeartbeatService
	{
		bool Heartbeat(Heartbeat heartbeat, string userName);
		void CommandHeartbeat(string indicatorId, bool isProcessing, string userName);
		Heartbeat Get(string indicatorId);
		Heartbeat GetByIp(string ipAddress);
		bool IsOnline(Indicator indicator);
	}
}
