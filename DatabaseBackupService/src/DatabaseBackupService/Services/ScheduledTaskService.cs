using System;
using DorriNo.Common.Utils;
using DatabaseBackupService.Dto;
using DatabaseBackupService.Exceptions;
using Microsoft.Win32.TaskScheduler;
using Action = Microsoft.Win32.TaskScheduler.Action;

namespace DatabaseBackupService.Services
{
    /// <summary>
    ///  Creates tasks for batch execution in Windows Task scheduler. User rights must be promoted to Admin.
    /// </summary>
    public class ScheduledTaskService : IScheduledTaskService
    {
        /// <summary>
        /// If a task with this name already exists, the call returns without updating its trigger
        /// or action.
        /// </summary>
        public void CreateScheduledTask(string taskName, Trigger trigger, Action action, string description = null)
        {
            using (var ts = new TaskService())
            {
                { 
                    var task = ts.GetTask(taskName);
                    if (task != null)
                    {
                        // Task already existing
                        return;
                    }

                    // Create a new task definition and assign properties
                    var td = ts.NewTask();

                    td.RegistrationInfo.Description = description;
                    
                    // Create a trigger that will fire this task
                    td.Triggers.Add(trigger);

                    // Create an action that will launch this task
                    td.Actions.Add(action);

                    // set the task to run with highest privileges
                    td.Principal.RunLevel = TaskRunLevel.Highest;
                    // S4U runs the task whether or not the user is logged on, without a stored
                    // password.
                    td.Principal.LogonType = TaskLogonType.S4U;

                    // A start missed while the machine was off runs as soon as the scheduler can.
                    td.Settings.StartWhenAvailable = true;

                    // Register the task in the root folder of system
                    ts.RootFolder.RegisterTaskDefinition(taskName, td);
                }
            }
        }

        /// <summary>
        /// Returns null when the task does not exist, and the callers treat null as not scheduled.
        /// </summary>
        public ScheduledTaskDto ScheduledTaskDetails(string taskName)
        {
            using (var ts = new TaskService())
            {
                var task = ts.GetTask(taskName);
                if (task == null)
                {
                    return null;
                }
                return new ScheduledTaskDto { Name = task.Name, Enabled = task.Enabled, LastRunTime = DateTimeFormatter.FormatDateTime(task.LastRunTime), NextRunTime = DateTimeFormatter.FormatDateTime(task.NextRunTime) };
            }
        }

        /// <summary>
        /// A missing task throws UnavailableScheduledTaskException. DeleteFullBackupCmd relies on
        /// this type to return false.
        /// </summary>
        public void DeleteScheduledTask(string taskName)
        {
            using (var ts = new TaskService())
            {
                var task = ts.GetTask(taskName);
                if (task == null)
                {
                    throw new UnavailableScheduledTaskException("Unable to find scheduled task.");
                }

                ts.RootFolder.DeleteTask(taskName);
            }
        }

        public void TriggerScheduledTask(string taskName, bool forceStart)
        {
            using (var ts = new TaskService())
            {
                var task = ts.GetTask(taskName);
                if (task == null)
                {
                    throw new UnavailableScheduledTaskException("Unable to find scheduled task.");
                }

                // A task that ran within the last 7 days is skipped unless forceStart is set.
                if (forceStart || (task.LastRunTime < DateTime.Now.AddDays(-7)))
                {
                    task.Run();
                }
            }
        }
    }
}
