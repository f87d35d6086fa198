/*
 * Reads an indicator's factory calibration and stores calibration data with the time it was taken.
 */
using System;
using System.Threading.Tasks;
using NorviVia.Dto.Indicator;

namespace IndicatorGatewayApi.Indicator.Services
{
    public interface IFactoryCalibrationV1Service
    {
        Task<IndicatorFactoryCalibrationV1Dto> Get(string indicatorId);
        Task Post(string indicatorId, string data, DateTime calibrationTime);
    }
}
