/*
 * Exposes HTTP endpoints under api/databasebackup for creating, deleting, triggering and
 * inspecting the full and incremental backup scheduled tasks, restoring from a backup file, and
 * reading or changing backup settings. Each action delegates to one of three injected services and
 * turns a bool result or an exception into a status code plus a JSON message; the SetReturn
 * helpers handle the bool cases. The full backup task is the anchor: while it exists, creating a
 * backup and changing the location are refused, and incremental creation, deletion and triggering
 * happen only after the matching full-backup step succeeds. In the backup-task and restore
 * actions, any other exception becomes 500 with a message asking for administrative rights.
 */
using DorriNo.Common.Json;
using DorriNo.Common.Types;
using ConfigurationService.Repository.Interfaces;
using DatabaseBackupRestoreService;
using DatabaseBackupService.Dto;
using DatabaseBackupService.Exceptions;
using DatabaseBackupService.Services.ServiceInterfaces;
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace DatabaseBackupService.Controllers
{
    /// <summary>
    /// Each Route below is relative to this prefix, so createbackup is served at
    /// api/databasebackup/createbackup.
    /// </summary>
    [RoutePrefix("api/databasebackup")]
    public class DatabaseBackupController : ApiController
    {
        /// <summary>
        /// The backup service runs the scheduled tasks, and the configuration service supplies the
        /// stored backup type that decides whether CreateBackup adds incremental steps.
        /// </summary>
        private readonly IDatabaseBackupService _databaseBackupService;
        private readonly IDatabaseRestoreService _databaseRestoreService;
        private readonly IDatabaseBackupConfigurationService _databaseBackupConfigurationService;

        public DatabaseBackupController
            (
             IDatabaseBackupService databaseBackupService,
             IDatabaseRestoreService databaseRestoreService,
             IDatabaseBackupConfigurationService databaseBackupConfigurationService
            )
        {
            _databaseBackupService = databaseBackupService;
            _databaseRestoreService = databaseRestoreService;
            _databaseBackupConfigurationService = databaseBackupConfigurationService;
        }

        [HttpGet]
        [Route("createbackup")]
        public HttpResponseMessage CreateBackup()
        {
            // The response is mutated in place, so a later helper call overwrites any status and
            // content set earlier.
            HttpResponseMessage response = new HttpResponseMessage();
            // An existing full backup task counts as already configured, so the request is refused
            // with 500 before anything is created. This lookup and the configuration read below
            // sit outside the try, so their exceptions are not turned into the
            // administrative-rights message.
            var backupService = _databaseBackupService.GetScheduledTaskFullBackup();
            if (backupService != null)
            {
                response.StatusCode = HttpStatusCode.InternalServerError;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Backup already exists"));
                return response;
            }
            var backupType = _databaseBackupConfigurationService.GetConfiguration();
            try
            {
                var fullBackupTask = _databaseBackupService.CreateFullBackupTask();
                // With incremental configuration, success needs both tasks: the incremental result
                // replaces the full one, so a failed incremental creation sends the whole request
                // down the cleanup path.
                if (fullBackupTask && backupType.BackupType == DatabaseBackupType.Incremental)
                {
                    fullBackupTask = _databaseBackupService.CreateIncrementaBackupTask();
                }
                // Will trigger on first-time configuration
                fullBackupTask = fullBackupTask && _databaseBackupService.TriggerFullBackup(forceStart: true);
                // This is false if either task creation or the forced first run failed, and &&
                // skips the run when creation already failed. Cleanup removes the full task, so
                // the guard above does not block a retry. With incremental configuration it also
                // removes the incremental task, whether or not that task was created.
                if (!fullBackupTask)
                {
                    _databaseBackupService.DeleteFullBackupCmd();
                    if (backupType.BackupType == DatabaseBackupType.Incremental)
                    {
                        _databaseBackupService.DeleteIncrementalBackupCmd();
                    }
                }
                // Worked case: incremental configuration, full task created, incremental creation
                // false, then the run is skipped, both deletes are called, and the result is 404
                // "Failed to create backup". With full configuration and both steps true, the
                // result is 200 "Backup created".
                SetReturnCreate(fullBackupTask, response);
            }
            catch (Exception)
            {
                response.StatusCode = HttpStatusCode.InternalServerError;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Please restart application with administrative rights"));
            }
            return response;
        }

        [HttpDelete]
        [Route("deletebackup")]
        public HttpResponseMessage DeleteBackup(DatabaseBackupType backupType)
        {
            HttpResponseMessage response = new HttpResponseMessage();
            try
            {
                // Only the full deletion decides the status. The incremental delete's bool is
                // discarded, and the second SetReturnDelete passes the same true value. backupType
                // comes from the request, not the stored configuration, so the caller decides
                // whether the incremental task is removed.
                var fullBackupTask = _databaseBackupService.DeleteFullBackupCmd();
                SetReturnDelete(fullBackupTask, response);
                if (fullBackupTask && (backupType == DatabaseBackupType.Incremental))
                {
                    _databaseBackupService.DeleteIncrementalBackupCmd();
                    // Override the return response with success here
                    SetReturnDelete(fullBackupTask, response);
                }
            }
            catch (Exception)
            {
                response.StatusCode = HttpStatusCode.InternalServerError;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Please restart application with administrative rights"));
            }
            return response;
        }
        [HttpGet]
        [Route("triggerbackup")]
        public HttpResponseMessage TriggerBackup(DatabaseBackupType backupType, bool forceStart = false)
        {
            HttpResponseMessage response = new HttpResponseMessage();
            // Values other than Full and Incremental fall to default and return the untouched
            // response, which HttpResponseMessage initialises as 200 OK with no content.
            switch (backupType)
            {
                case DatabaseBackupType.Full:
                    try
                    {
                        var triggerfullbackup = _databaseBackupService.TriggerFullBackup(forceStart);
                        SetReturnTrigger(triggerfullbackup, response);
                    }
                    catch (Exception)
                    {
                        response.StatusCode = HttpStatusCode.InternalServerError;
                        response.Content = new JsonContent(new DefaultMessageResponseDto("Please restart application with administrative rights"));
                    }
                    break;
                case DatabaseBackupType.Incremental:
                    try
                    {
                        // The full task is triggered first without forcing, because forceStart
                        // defaults to false, so forceStart applies only to the incremental task.
                        // If the full trigger returns false, that result is reported as 404 and
                        // the incremental task is not run.
                        var triggerfullbackup = _databaseBackupService.TriggerFullBackup();
                        if (triggerfullbackup)
                        {
                            var triggerincrementalbackup = _databaseBackupService.TriggerIncrementalBackup(forceStart);
                            SetReturnTrigger(triggerincrementalbackup, response);
                        }
                        else
                        {
                            SetReturnTrigger(triggerfullbackup, response);
                        }
                    }
                    catch (Exception)
                    {
                        response.StatusCode = HttpStatusCode.InternalServerError;
                        response.Content = new JsonContent(new DefaultMessageResponseDto("Please restart application with administrative rights"));
                    }
                    break;
                default:
                    break;
            }

            return response;
        }
        [HttpGet]
        [Route("getbackup")]
        public ScheduledTaskDto GetBackup(DatabaseBackupType backupType)
        {
            // Any other type value leaves this null, and null is returned.
            ScheduledTaskDto scheduledTaskDetails = null;
            switch (backupType)
            {
                case DatabaseBackupType.Full:
                    scheduledTaskDetails = _databaseBackupService.GetScheduledTaskFullBackup();
                    break;
                case DatabaseBackupType.Incremental:
                    scheduledTaskDetails = _databaseBackupService.GetScheduledTaskIncrementalBackup();
                    break;
                default:
                    break;
            }
            return scheduledTaskDetails;
        }

        [HttpGet]
        [Route("restorebackup")]
        public HttpResponseMessage RestoreBackup(string backupFileName)
        {
            HttpResponseMessage response = new HttpResponseMessage();
            try
            {
                // The exception type decides the answer: a missing file and
                // FullBackupNotFoundException both give 404 with different messages. These
                // specific catches must come before the general one, which C# requires.
                _databaseRestoreService.RestoreDatabase(backupFileName);
                response.StatusCode = HttpStatusCode.OK;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Restore is successful"));
            }
            catch (System.IO.FileNotFoundException)
            {
                response.StatusCode = HttpStatusCode.NotFound;
                response.Content = new JsonContent(new DefaultMessageResponseDto("The backup you selected is invalid"));
            }
            catch (FullBackupNotFoundException)
            {
                response.StatusCode = HttpStatusCode.NotFound;
                response.Content = new JsonContent(new DefaultMessageResponseDto("All backups must be present in the backup folder"));
            }
            catch (Exception)
            {
                response.StatusCode = HttpStatusCode.InternalServerError;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Please restart application with administrative rights"));
            }
            return response;
        }

        [HttpGet]
        [Route("getBackupConfiguration")]
        public DatabaseBackupConfigurationDto GetBackupConfiguration()
        {
            // The DTO is returned directly and nothing is caught here, so any exception goes to
            // Web API's own error handling.
            return _databaseBackupConfigurationService.GetConfiguration();
        }

        [HttpGet]
        [Route("setbackuplocation")]
        public HttpResponseMessage SetBackupLocation()
        {
            HttpResponseMessage response = new HttpResponseMessage();
            // This uses the same guard as CreateBackup. False from SetBackupLocation maps to 400
            // as a cancellation, which is distinct from the 500 an exception gives.
            var backupService = _databaseBackupService.GetScheduledTaskFullBackup();
            if (backupService != null)
            {
                response.StatusCode = HttpStatusCode.InternalServerError;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Can't configure while service is running"));
                return response;
            }
            try
            {
                if (_databaseBackupService.SetBackupLocation())
                {
                    response.StatusCode = HttpStatusCode.OK;
                    response.Content = new JsonContent(new DefaultMessageResponseDto("Backup location saved successfuly"));
                }
                else
                {
                    response.StatusCode = HttpStatusCode.BadRequest;
                    response.Content = new JsonContent(new DefaultMessageResponseDto("Cancelled saving backup location"));
                }

            }
            catch (Exception)
            {
                response.StatusCode = HttpStatusCode.InternalServerError;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Failed to save backup location"));
            }
            return response;
        }

        [HttpGet]
        [Route("setbackuptype")]
        public HttpResponseMessage SetBackupType(DatabaseBackupType databaseBackupType)
        {
            HttpResponseMessage response = new HttpResponseMessage();
            try
            {
                // There is no existing-task guard here. The stored type is read by CreateBackup
                // when it creates tasks, while DeleteBackup and TriggerBackup take the type from
                // the request.
                _databaseBackupConfigurationService.SetBackupType(databaseBackupType);
                response.StatusCode = HttpStatusCode.OK;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Backup type saved successfuly"));
            }
            catch (Exception)
            {
                response.StatusCode = HttpStatusCode.InternalServerError;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Failed to save backup type"));
            }
            return response;
        }

        /// <summary>
        /// Shared by both trigger branches: true gives 200, false gives 404 "Backup not found",
        /// replacing whatever the response held.
        /// </summary>
        private void SetReturnTrigger(bool success, HttpResponseMessage response)
        {
            if (success)
            {
                response.StatusCode = HttpStatusCode.OK;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Backup triggered successfully"));
            }
            else
            {
                response.StatusCode = HttpStatusCode.NotFound;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Backup not found"));
            }
        }

        /// <summary>
        /// Same mapping for deletions; when DeleteBackup calls it twice, the second call replaces
        /// the first.
        /// </summary>
        private void SetReturnDelete(bool success, HttpResponseMessage response)
        {
            if (success)
            {
                response.StatusCode = HttpStatusCode.OK;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Backup deleted successfully"));
            }
            else
            {
                response.StatusCode = HttpStatusCode.NotFound;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Backup not found"));
            }
        }

        /// <summary>
        /// False maps to 404, which keeps a creation failure that did not throw apart from the
        /// exception path's 500.
        /// </summary>
        private void SetReturnCreate(bool success, HttpResponseMessage response)
        {
            if (success)
            {
                response.StatusCode = HttpStatusCode.OK;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Backup created"));
            }
            else
            {
                response.StatusCode = HttpStatusCode.NotFound;
                response.Content = new JsonContent(new DefaultMessageResponseDto("Failed to create backup"));
            }
        }
    }
}
