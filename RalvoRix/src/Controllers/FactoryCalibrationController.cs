using AuditLogService.Db.Data;
using AuditLogService.Services;
using DorriNo.Common.Audit;
using DorriNo.Common.Db;
using DorriNo.Common.Web;
using RalvoRix.Db;
using RalvoRix.Db.Data;
using RalvoRix.Dto;
using RalvoRix.Services;
using System;
using System.Threading.Tasks;
using System.Web.Http;

namespace RalvoRix.Controllers
{
    /// <summary>
    /// Factory calibrations of the indicators (master database and blobs): the routes of RalvoRix.Client.IFactoryCalibrationApi.
    /// </summary>
    [RoutePrefix("api/factorycalibrations")]
    public class FactoryCalibrationController : DorriNoApiController
    {
        private readonly IFactoryCalibrationService factoryCalibrationService;
        private readonly IUnitOfWork<NorviViaMasterDbContext> unitOfWork;

        public FactoryCalibrationController(IFactoryCalibrationService factoryCalibrationService, IUnitOfWork<NorviViaMasterDbContext> unitOfWork)
        {
            this.factoryCalibrationService = factoryCalibrationService;
            this.unitOfWork = unitOfWork;
        }

        /// <summary>
        /// The latest calibration of the indicator; null when it has none.
        /// </summary>
        [HttpGet]
        [Route("indicator/{indicatorId}")]
        public async Task<IndicatorFactoryCalibrationDto> Get(string indicatorId)
        {
            FactoryCalibration calibration = factoryCalibrationService.GetLatest(indicatorId);
            if (calibration == null)
            {
                return null;
            }
            return new IndicatorFactoryCalibrationDto
            {
                CalibrationTime = new DateTime(calibration.Created),
                Data = await factoryCalibrationService.GetCalibrationData(calibration)
            };
        }

        /// <summary>
        /// Stores the calibration unless one of the same time is stored already. The data goes first: the service
        /// refuses missing data there, and Add saves the row at once.
        /// </summary>
        [HttpPost]
        [Route("indicator/{indicatorId}")]
        public async Task Post(string indicatorId, IndicatorFactoryCalibrationDto file)
        {
            if (factoryCalibrationService.HasCalibrationFile(indicatorId, file.CalibrationTime))
            {
                return;
            }
            try
            {
                await factoryCalibrationService.StoreCalibrationData(new FactoryCalibration { IndicatorId = indicatorId, Created = file.CalibrationTime.Ticks }, file.Data);
            }
            catch (ArgumentException e)
            {
                throw BadRequestException(e.Message);
            }
            factoryCalibrationService.Add(indicatorId, file.CalibrationTime);
            unitOfWork.SaveChanges();
        }
    }
}
