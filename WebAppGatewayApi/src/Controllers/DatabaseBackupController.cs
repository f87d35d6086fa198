/*
 * Relays database backup operations under api/databasebackup to the injected backup client, with
 * one route per client call and no logic of its own. Six routes return the client's
 * HttpResponseMessage unchanged, so their status codes and bodies come from the backup service.
 * GetBackup and GetBackupConfiguration return DTOs instead. Every route except DeleteBackup is
 * bound to GET.
 */
using System;
using DatabaseBackupService.Client;
using DatabaseBackupService.Dto;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Swashbuckle.Swagger.Annotations;
using DorriNo.Common.Web;

namespace WebAppGatewayApi.Controllers
{
    [RoutePrefix("api/databasebackup")]
    public class DatabaseBackupController : DorriNoApiController
    {
        private readonly IDatabaseBackupApi _databaseBackupApi;

        public DatabaseBackupController(IDatabaseBackupApi databaseBackupApi)
        {
            _databaseBackupApi = databaseBackupApi;
        }

        [HttpGet]
        [Route("createbackup")]
        public async Task<HttpResponseMessage> CreateBackup()
        {
            return await _databaseBackupApi.CreateBackup();
        }

        [HttpDelete]
        [Route("deletebackup")]
        public async Task<HttpResponseMessage> DeleteBackup(DatabaseBackupType backupType)
        {
            return await _databaseBackupApi.DeleteBackup(backupType);
        }

        [HttpGet]
        [Route("triggerbackup")]
        public async Task<HttpResponseMessage> TriggerBackup(DatabaseBackupType backupType,bool forceStart = false)
        {
            return await _databaseBackupApi.TriggerBackup(backupType, forceStart);
        }
        [HttpGet]
        [Route("getbackup")]
        public async Task<ScheduledTaskDto> GetBackup(DatabaseBackupType backupType)
        {
            return await _databaseBackupApi.GetBackup(backupType);
        }

        [HttpGet]
        [Route("restorebackup")]
        public async Task<HttpResponseMessage> RestoreBackup(string backupFileName)
        {
            return await _databaseBackupApi.RestoreBackup(backupFileName);
        }
        [HttpGet]
        [Route("getBackupConfiguration")]
        public async Task<DatabaseBackupConfigurationDto> GetBackupConfiguration()
        {
            return await _databaseBackupApi.GetBackupConfiguration();
        }

        [HttpGet]
        [Route("setbackuplocation")]
        public async Task<HttpResponseMessage> SetBackupLocation()
        {
            return await _databaseBackupApi.SetBackupLocation();
        }

        [HttpGet]
        [Route("setbackuptype")]
        public async Task<HttpResponseMessage> SetBackupType(DatabaseBackupType databaseBackupType)
        {
            return await _databaseBackupApi.SetBackupType(databaseBackupType);
        }
    }
}
