/*
 * Adds the debug logs of a paired, online device to a system report zip archive. GenerteReport
 * picks the device, subscribes a handler to the event callback service and posts a command asking
 * the device for its logs. It then blocks on a pool thread until the handler signals, the token is
 * cancelled or ten minutes pass. The handler and the waiting code share the debugLogs and logId
 * locals and an AutoResetEvent.
 */
using System;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BlobRepositoryService.Client;
using DorriNo.Common.Autofac;
using DorriNo.StandaloneApp.Backend;
using DorriNo.StandaloneApp.Backend.Services;
using EventService.Client;
using log4net;
using RalvoRix.Client;
using RalvoRix.Dto;

namespace DorriNo.StandaloneApp.Frontend.SystemReport.Modules
{
    [InstancePerDependency]
    class DeviceDebugLogsSystemReportModule : SystemReportModule
    {
        private readonly IIndicatorApi indicatorApi;
        private readonly ICommandApi commandApi;
        private readonly IEventCallbackService eventCallbackService;
        private readonly IBlobRepositoryClient blobRepositoryClient;
        private readonly ILog log;
        protected override string PathInArchive => "Device";

        public DeviceDebugLogsSystemReportModule(
            IIndicatorApi indicatorApi,
            ICommandApi commandApi,
            IEventCallbackService eventCallbackService,
            IBlobRepositoryClient blobRepositoryClient,
            ILog log)
        {
            this.indicatorApi = indicatorApi;
            this.commandApi = commandApi;
            this.eventCallbackService = eventCallbackService;
            this.blobRepositoryClient = blobRepositoryClient;
            this.log = log;
        }

        public override async Task GenerteReport(ZipArchive archive, CancellationToken ct)
        {
            var infos = await indicatorApi.GetInfo();
            // Only the first device that is both online and paired is used; any others are
            // ignored.
            var device = infos.FirstOrDefault(d => d.IsOnline && d.PairingStatus == PairingStatus.Paired);
            if (device == null)
            {
                log.Info("No device connected.");
                throw new NoDeviceConnectedException();
            }

            // The handler sets this once the blob is downloaded, which wakes the WaitAny below.
            var debugLogsPosted = new AutoResetEvent(false);
            byte[] debugLogs = null;
            string logId = null;
            await Task.Run(() =>
            {
                // The item URL is split on '/'. Its second segment must equal the device id and
                // its third becomes the log name, so "x/ABC/log1" matches device ABC with logId
                // "log1". A URL with too few segments throws inside the try and is only logged.
                EventHandler<EventDto> eventCallback = async (sender, eventDto) =>
                {
                    // The handler is async void: an exception left in it would end the process.
                    try
                    {
                        if (eventDto.EventType == EventType.DeviceDeubLogs)
                        {
                            var itemUrl = eventDto.ItemData;
                            var parts = itemUrl.Split('/');
                            if (parts[1] == device.IndicatorId)
                            {
                                debugLogs = await blobRepositoryClient.GetBlob(Repository.DefaultTenant, itemUrl);
                                logId = parts[2];
                                debugLogsPosted.Set();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error("Debug logs could not be read.", e);
                    }
                };
                // Subscribing before the command is posted means a quick reply cannot arrive
                // before the handler exists.
                eventCallbackService.Event += eventCallback;

                log.Info("Requesting debug logs for " + device.IndicatorId);
                commandApi.Post(new NewIndicatorCommandDto
                {
                    Indicators = new [] {device.IndicatorId},
                    Type = IndicatorCommandType.DebugLogsFromDevice
                });

                try
                {
                    // The result is ignored, so a timeout just leaves debugLogs null and the code
                    // below logs a warning.
                    WaitHandle.WaitAny(new [] { debugLogsPosted, ct.WaitHandle }, TimeSpan.FromMinutes(10));
                }
                finally
                {
                    // Removing the handler in finally stops later events from writing to the
                    // captured locals.
                    eventCallbackService.Event -= eventCallback;
                }
                
            }, ct);
            // A fired token makes WaitAny return early; this turns that into an
            // OperationCanceledException rather than a warning.
            ct.ThrowIfCancellationRequested();

            if (debugLogs != null)
            {
                // For device ABC and log id log1 this gives "Device/ABC/log1".
                var path = PathInArchive + "/" + device.IndicatorId + "/" + logId;
                log.Info("Adding debug logs as " + path);
                ZipStream(debugLogs, path, archive);
            }
            else
            {
                log.Warn("No debug logs posted.");
            }
        }
    }
}
