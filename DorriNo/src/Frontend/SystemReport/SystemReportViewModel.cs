/*
 * Drives the system report dialog. Execute asks for a target zip path, chooses modules (the two
 * log modules always, the others per checkbox), starts SystemReportService, and shows a progress
 * dialog bound to the running task and its cancellation source. On success the window closes, a
 * message is shown and Explorer selects the file. Otherwise, including when no device is
 * connected, the partial zip is deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using DorriNo.Common.Autofac;
using DorriNo.StandaloneApp.Backend.Services;
using DorriNo.StandaloneApp.Frontend.SystemReport.Modules;
using GalaSoft.MvvmLight.CommandWpf;
using log4net;
using DorriNo.StandaloneApp.Properties;

namespace DorriNo.StandaloneApp.Frontend.SystemReport
{
    [InstancePerDependency]
    public class SystemReportViewModel : ViewModelBase
    {
        public ICommand ExecuteCommand { get; }
        public bool IncludeDeviceDebugLogs { get; set; }
        public bool IncludeDatabase { get; set; }

        private readonly IFileSystem fileSystem;
        private readonly SystemReportService systemReportService;
        private readonly IEnumerable<ISystemReportModule> modules;
        private readonly ILog log;

        public SystemReportViewModel(
            IFileSystem fileSystem,
            SystemReportService systemReportService,
            IEnumerable<ISystemReportModule> modules,
            ILog log)
        {
            this.fileSystem = fileSystem;
            this.systemReportService = systemReportService;
            this.modules = modules;
            this.log = log;

            ExecuteCommand = new RelayCommand(Execute);
        }

        void Execute()
        {
            var zipPath = GetPath();
            if (zipPath == null)
            {
                // cancelled
                return;
            }

            // The dictionary captures the checkbox values now. Every registered module's type must
            // be a key, or the lookup throws when GenerateReport enumerates the lazy filter below.
            var selectedModules = new Dictionary<Type, bool>
            {
                {typeof(LogsSystemReportModule), true},
                {typeof(NorriTorLogsSystemReportModule), true},
                {typeof(DeviceDebugLogsSystemReportModule), IncludeDeviceDebugLogs},
                {typeof(DatabaseSystemReportModule), IncludeDatabase},
            };

            var selected = modules
                .Where(m => selectedModules[m.GetType()]);
            var cts = new CancellationTokenSource();
            try
            {
                var task = systemReportService.GenerateReport(zipPath, selected, cts.Token);
                // GenerateReport returns at its first incomplete await, and an exception raised
                // before that point is already stored in the returned task. Rethrowing it here
                // lets the NoDeviceConnectedException handler catch it.
                if (task.Exception?.InnerException != null)
                {
                    throw task.Exception.InnerException;
                }

                var message = Resources.The_system_report_is_being_created + Environment.NewLine +
                              Environment.NewLine +
                              Resources.Please_wait;
                var completed = DialogHelper.ShowProgress(
                    Window,
                    message,
                    task,
                    cts);

                // completed is a nullable bool; false or null, as after cancelling, deletes the
                // partial zip and closes the window without a message.
                if (completed == true)
                {
                    Window.Close();
                    MessageBox.Show(
                        Resources.The_report_has_been_created + " " + 
                        Resources.Click_OK_to_open_the_report_in_Explorer + Environment.NewLine +
                        Environment.NewLine +
                        string.Format(Resources.For_further_assistance_please_send_the_file_to_X, "Example Vendor"),
                        Resources.System_Report);
                    ExplorerUtils.SelectFile(zipPath);
                }
                else
                {
                    RemoveZipFile(zipPath);
                    Window.Close();
                }
            }
            catch (NoDeviceConnectedException)
            {
                // The report window stays open here, so the user can connect a device and run the
                // report again.
                RemoveZipFile(zipPath);

                MessageBox.Show(
                    Resources.No_device_is_currently_connected + " " +
                    Resources.Please_connect_a_device_and_try_again + Environment.NewLine +
                    Resources.If_a_device_already_is_connected_please_wait_a_while_for_the_connection_to_establish_or_restart_it,
                    Resources.System_Report);
            }
        }

        private void RemoveZipFile(string zipPath)
        {
            // Errors while deleting are logged and not rethrown, so cleanup does not replace the
            // outcome the user is shown.
            try
            {
                if (fileSystem.File.Exists(zipPath))
                    fileSystem.File.Delete(zipPath);
            }
            catch (Exception e)
            {
                log.Error($"Could not remove zip file {zipPath}, {e}.");
            }
        }

        string GetPath()
        {
            // The default name is the prefix followed by the local time as year, day and unpadded
            // month, a double hyphen, then hours, minutes and seconds.
            var fileName = "dorrino-" + DateTime.Now.ToString("yyyy-dd-M--HH-mm-ss");

            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                FileName = fileName,
                DefaultExt = ".zip",
                Filter = Resources.Zip_file + "|*.zip",
            };

            var result = dlg.ShowDialog();
            // Anything but true, such as closing the dialog, counts as cancelled and yields null.
            return result == true ? dlg.FileName : null;
        }
    }
}
