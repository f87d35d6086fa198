/*
 * Passes factory calibration data between device V1 DTOs and the calibration client: Get unwraps
 * the stored record, and Post wraps a raw data string together with its calibration time.
 */
using DorriNo.Common.Autofac;
using NorviVia.Dto.Indicator;
using RalvoRix.Client;
using RalvoRix.Dto;
using System;
using System.Threading.Tasks;

namespace IndicatorGatewayApi.Indicator.Services
{
    [InstancePerRequest]
    internal class FactoryCalibrationV1Service : IFactoryCalibrationV1Service
    {
        private readonly IFactoryCalibrationApi _factoryCalibrationApi;

        public FactoryCalibrationV1Service(IFactoryCalibrationApi factoryCalibrationApi)
        {
            _factoryCalibrationApi = factoryCalibrationApi;
        }

        public async Task<IndicatorFactoryCalibrationV1Dto> Get(string indicatorId)
        {
            var data = await _factoryCalibrationApi.Get(indicatorId);
            // A missing record comes back as null rather than an empty DTO, so callers must check
            // for it.
            if (data == null)
            {
                return null;
            }

            // Only Data is copied, so the stored calibration time is not returned to the device.
            return new IndicatorFactoryCalibrationV1Dto
            {
                Data = data.Data
            };
        }

        public async Task Post(string indicatorId, string data, DateTime calibrationTime)
        {
            var calibrationData = new IndicatorFactoryCalibrationDto
            {
                CalibrationTime = calibrationTime,
                Data = data
            };
            await _factoryCalibrationApi.Post(indicatorId, calibrationData);
        }
    }
}
