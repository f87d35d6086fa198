/*
 * Manages two Windows Task Scheduler jobs that run the backup executable, a weekly full backup and
 * a daily incremental one, and lets the user pick and lock down the backup folder. Every task
 * operation goes through the injected scheduled-task service by a fixed task name, so create,
 * inspect, trigger and delete calls for one kind of backup always target the same task. Creating
 * the full-backup task first rewrites the backup folder's access list; the incremental path skips
 * that step. The folder is stored and read back through the configuration service, which folder
 * selection and task setup share.
 */
using DorriNo.Common.Utils;
using ConfigurationService.Repository.Interfaces;
using DatabaseBackupService.Exceptions;
using DatabaseBackupService.Dto;
using DatabaseBackupService.Services.ServiceInterfaces;
using Microsoft.Win32.TaskScheduler;
using System;
using System.IO;
using System.Reflection;
using Action = Microsoft.Win32.TaskScheduler.Action;

namespace DatabaseBackupService.Services
{
    public class DorriNoLocalBackupService : IDatabaseBackupService
    {
        private readonly IScheduledTaskService _scheduledTaskService;
        private readonly IDatabaseBackupConfigurationService _databaseBackupConfigurationService;

        public DorriNoLocalBackupService(IScheduledTaskService scheduledTaskService,
            IDatabaseBackupConfigurationService databaseBackupConfigurationService)
        {
            _scheduledTaskService = scheduledTaskService;
            _databaseBackupConfigurationService = databaseBackupConfigurationService;
        }

        /// <summary>
        /// Returns true when the task is registered or already existed, because the scheduled-task
        /// service returns quietly on an existing name; any failure while registering yields false
        /// instead of an exception. Folder hardening runs before the try, so its errors still
        /// propagate.
        /// </summary>
        public bool CreateFullBackupTask()
        {
            // Checked first because both the access-list rewrite and registering a
            // highest-privilege task need administrator rights; non-admins get
            // UnauthorizedAccessException before anything changes.
            if (!WindowsUserHelper.IsAdministrator())
            {
                throw new UnauthorizedAccessException();
            }

            // Fires every Saturday, every week.
            var trigger = new WeeklyTrigger
            {
                DaysOfWeek = DaysOfTheWeek.Saturday,
                WeeksInterval = 1
            };
            // Runs on every call, even when the task already exists, so calling again reapplies
            // the folder permissions.
            SecureBackupLocation();
            var backupServiceLocation = GetBackupServiceLocation();
            // bool.ToString gives the argument string "False"; the incremental task passes "True",
            // so the launched commands differ only in this argument.
            var action = new ExecAction(backupServiceLocation, false.ToString(), null);

            try
            {
                _scheduledTaskService.CreateScheduledTask("DorriNoLocal_FullBackup_Service", trigger, action, "Create full backup of dorrino.local");
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null when no task has the full-backup name; TriggerFullBackup relies on that.
        /// </summary>
        public ScheduledTaskDto GetScheduledTaskFullBackup()
        {
            return _scheduledTaskService.ScheduledTaskDetails("DorriNoLocal_FullBackup_Service");
        }

        /// <summary>
        /// Returns false only when the task is absent; any other scheduler error propagates to the
        /// caller.
        /// </summary>
        public bool DeleteFullBackupCmd()
        {
            try
            {
                _scheduledTaskService.DeleteScheduledTask("DorriNoLocal_FullBackup_Service");
            }
            catch (UnavailableScheduledTaskException)
            {
                return false;
            }
            catch (Exception e)
            {
                throw e;
            }

            return true;
        }

        /// <summary>
        /// Returns false when the task does not exist. True means the request was passed on, not
        /// that a backup ran: without forceStart the task runs only if its last run is more than
        /// seven days old, so a run eight days ago triggers it and one three days ago does nothing.
        /// </summary>
        public bool TriggerFullBackup(bool forceStart = false)
        {
            var scheduledTask = GetScheduledTaskFullBackup();
            if (scheduledTask == null)
            {
                return false;
            }
            _scheduledTaskService.TriggerScheduledTask(scheduledTask.Name, forceStart);
            return true;
        }
        
        /// <summary>
        /// Same flow as the full-backup task, with the same admin check and create-or-existing
        /// result, but with a daily trigger and without touching the folder permissions.
        /// </summary>
        public bool CreateIncrementaBackupTask()
        {
            if (!WindowsUserHelper.IsAdministrator())
            {
                throw new UnauthorizedAccessException();
            }

            // Fires every day.
            var trigger = new DailyTrigger
            {
                DaysInterval = 1
            };
            var backupServiceLocation = GetBackupServiceLocation();
            var action = new ExecAction(backupServiceLocation, true.ToString(), null);

            try
            {
                _scheduledTaskService.CreateScheduledTask("DorriNoLocal_IncrementalBackup_Service", trigger, action, "Create incremental backup of dorrino.local");
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        public ScheduledTaskDto GetScheduledTaskIncrementalBackup()
        {
            return _scheduledTaskService.ScheduledTaskDetails("DorriNoLocal_IncrementalBackup_Service");
        }

        /// <summary>
        /// Unlike the full-backup delete, any exception here, including a missing task, returns
        /// false.
        /// </summary>
        public bool DeleteIncrementalBackupCmd()
        {
            try
            {
                _scheduledTaskService.DeleteScheduledTask("DorriNoLocal_IncrementalBackup_Service");
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The same seven-day rule applies unless forceStart is set, so an incremental task that
        /// ran two days ago is not rerun by this call.
        /// </summary>
        public bool TriggerIncrementalBackup(bool forceStart = false)
        {
            var scheduledTask = GetScheduledTaskIncrementalBackup();
            if (scheduledTask == null)
            {
                return false;
            }
            _scheduledTaskService.TriggerScheduledTask(scheduledTask.Name, forceStart);
            return true;
        }

        /// <summary>
        /// Returns true only when the user confirms the dialog with a non-blank folder, which is
        /// then stored; cancelling or an empty choice leaves the stored location unchanged and
        /// returns false.
        /// </summary>
        public bool SetBackupLocation()
        {
            using (var fbd = new System.Windows.Forms.FolderBrowserDialog())
            {
                System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;
                // WinForms dialogs need a single-threaded apartment, so the dialog gets its own
                // thread set to STA; Join blocks this call until the dialog closes, so result can
                // be read afterwards.
                System.Threading.Thread thread = new System.Threading.Thread(
                    (param) => { result = fbd.ShowDialog(); });
                thread.SetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start();
                thread.Join();
                if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(fbd.SelectedPath))
                {
                    _databaseBackupConfigurationService.SetBackupLocation(fbd.SelectedPath);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Makes sure the backup folder exists, strips its explicit rules, grants full control to
        /// Administrators, SYSTEM, the database service account and the account running this
        /// process, and cuts off inheritance. Every grant carries container and object inherit
        /// flags, so subfolders and backup files get the same rules.
        /// </summary>
        private void SecureBackupLocation()
        {
            var backupLocation = _databaseBackupConfigurationService.GetBackupLocation();
            // Does nothing if the folder already exists.
            Directory.CreateDirectory(backupLocation);
            DirectoryInfo dInfo = new DirectoryInfo(backupLocation);
            System.Security.AccessControl.DirectorySecurity dSecurity = dInfo.GetAccessControl();

            // Explicit rules are cleared first so earlier grants to other accounts do not survive
            // next to the new ones.
            dSecurity = RemoveExplicitSecurity(dSecurity);


            System.Security.AccessControl.FileSystemAccessRule fsa = new System.Security.AccessControl.FileSystemAccessRule(
                "Administrators",
                System.Security.AccessControl.FileSystemRights.FullControl,
                System.Security.AccessControl.InheritanceFlags.ContainerInherit |
                System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                System.Security.AccessControl.PropagationFlags.None,
                System.Security.AccessControl.AccessControlType.Allow);
            // ResetAccessRule drops every existing rule for Administrators before adding this one.
            dSecurity.ResetAccessRule(fsa);

            fsa = new System.Security.AccessControl.FileSystemAccessRule(
                "SYSTEM",
                System.Security.AccessControl.FileSystemRights.FullControl,
                System.Security.AccessControl.InheritanceFlags.ContainerInherit |
                System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                System.Security.AccessControl.PropagationFlags.None,
                System.Security.AccessControl.AccessControlType.Allow);
            // SetAccessRule replaces an existing Allow rule for the same account rather than
            // adding a second one.
            dSecurity.SetAccessRule(fsa);


            // Grants full control to the database engine's service account named in the string.
            fsa = new System.Security.AccessControl.FileSystemAccessRule(
                "NT Service\\MSSQL$SQLEXPRESS",
                System.Security.AccessControl.FileSystemRights.FullControl,
                System.Security.AccessControl.InheritanceFlags.ContainerInherit |
                System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                System.Security.AccessControl.PropagationFlags.None,
                System.Security.AccessControl.AccessControlType.Allow);
            dSecurity.SetAccessRule(fsa);

            // The identity running this process keeps full control, so it can still manage the
            // folder after inheritance is cut.
            fsa = new System.Security.AccessControl.FileSystemAccessRule(
                System.Security.Principal.WindowsIdentity.GetCurrent().Name,
                System.Security.AccessControl.FileSystemRights.FullControl,
                System.Security.AccessControl.InheritanceFlags.ContainerInherit |
                System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                System.Security.AccessControl.PropagationFlags.None,
                System.Security.AccessControl.AccessControlType.Allow);
            dSecurity.SetAccessRule(fsa);


            // Blocks inheritance and, with false, discards the inherited rules instead of copying
            // them, so only the rules added above remain.
            dSecurity.SetAccessRuleProtection(true, false);

            // Nothing changes on disk until this call writes the modified descriptor.
            dInfo.SetAccessControl(dSecurity);
        }

        private string GetBackupServiceLocation()
        {
            // The executable is expected next to the entry assembly:
            // C:\App\DatabaseBackupService.exe yields C:\App\DatabaseBackupRestoreService.exe. The
            // file's existence is not checked.
            string databaseBackupServiceLocation = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "DatabaseBackupRestoreService.exe");
            var assembly = System.Reflection.Assembly.GetAssembly(typeof(DatabaseBackupRestoreService.Interfaces.IRestoreService));

            return databaseBackupServiceLocation;
        }

        /// <summary>
        /// Removes explicit rules only; inherited ones are left for SetAccessRuleProtection to
        /// drop.
        /// </summary>
        private static System.Security.AccessControl.DirectorySecurity RemoveExplicitSecurity(
            System.Security.AccessControl.DirectorySecurity directorySecurity)
        {
            // Reads the explicit rules with their identities as NT account names rather than SIDs.
            var authRules = directorySecurity.GetAccessRules(true, false, typeof(System.Security.Principal.NTAccount));
            foreach (System.Security.AccessControl.FileSystemAccessRule rule in authRules)
            {
                directorySecurity.RemoveAccessRule(rule);
            }
            return directorySecurity;
        }
    }
}
