/*
 * Contract for creating, deleting, inspecting and running Windows scheduled tasks by name, using
 * the Task Scheduler library's types.
 */
using Microsoft.Win32.TaskScheduler;
using DatabaseBackupService.Dto;

namespace DatabaseBackupService.Services
{
    public interface IScheduledTaskService
    {
        /// <summary>
        /// Action here is the Task Scheduler library's Action, not System.Action, because System is
        /// not imported in this file.
        /// </summary>
        void CreateScheduledTask(string taskName, Trigger trigger, Action action, string description = null);
        void DeleteScheduledTask(string taskName);
        ScheduledTaskDto ScheduledTaskDetails(string taskName);
        void TriggerScheduledTask(string taskName, bool forceStart);
    }
}
