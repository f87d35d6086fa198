/*
 * Makes factory calibration reads and writes fail with an HTTP 501 Not Implemented response, since
 * Web API turns a thrown HttpResponseException into that response.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using IndicatorGatewayApi.Indicator.Services;
using NorviVia.Dto.Indicator;

namespace DorriNo.StandaloneApp.Backend.Services
{
    public class StandaloneFactoryCalibrationService : IFactoryCalibrationV1Service
    {
        /// <summary>
        /// A single shared instance, built when the type initializes, is thrown by both methods.
        /// </summary>
        private static readonly Exception NotImplementedException = new HttpResponseException(HttpStatusCode.NotImplemented);

        Task<IndicatorFactoryCalibrationV1Dto> IFactoryCalibrationV1Service.Get(string indicatorId)
        {
            throw NotImplementedException;
        }

        Task IFactoryCalibrationV1Service.Post(string indicatorId, string data, DateTime calibrationTime)
        {
            throw NotImplementedException;
        }
    }
}
