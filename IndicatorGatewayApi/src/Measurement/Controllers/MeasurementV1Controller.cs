/*
 * Receives measurement uploads from devices and hands them to the measurement service.
 * AddMeasurements takes the raw JSON so that each valid measurement is sent both as a typed DTO
 * and as its original JSON text. Items that fail validation are collected by index and reported
 * together after the valid ones have been stored.
 */
using DorriNo.Common.Web;
using DorriNo.Common.Web.Validation;
using IndicatorGatewayApi.Measurement.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IndicatorGatewayApi.Other;
using NorviVia.Dto.Measurement;

namespace IndicatorGatewayApi.Measurement.Controllers
{
    [RoutePrefix("api/measurements/v1")]
    public class MeasurementV1Controller : DorriNoApiController
    {
        /// <summary>
        /// Lower-cased so it can be matched case-insensitively against the request's top-level
        /// property path.
        /// </summary>
        private static readonly string MeasurementKeyName = "Measurements".ToLower();

        private readonly IMeasurementV1Service _measurementV1Service;

        public MeasurementV1Controller(IMeasurementV1Service measurementV1Service)
        {
            _measurementV1Service = measurementV1Service;
        }

        [Route("ids")]
        [HttpPost]
        [ValidateModelState]
        [CheckModelForNull]
        public async Task AddMeasurementIds(AddMeasurementIdsV1Dto addMeasurementIds)
        {
            await _measurementV1Service.AddMeasurementIds(addMeasurementIds);
        }

        [Route("heads")]
        [HttpPost]
        [ValidateModelState]
        public async Task AddMeasurementHeads(AddMeasurementsV1Dto addMeasurementsHead)
        {
            await _measurementV1Service.AddMeasurementHeads(addMeasurementsHead);
        }

        [Route("")]
        [HttpPost]
        [Audit]
        public async Task AddMeasurements(JToken data)
        {
            try
            {
                var measurements = data.ToObject<AddMeasurementsV1Dto>()?.Measurements;
                if (measurements == null)
                {
                    throw BadRequestException("Missing measurements data");
                }
                // Finds the key's actual spelling, such as "Measurements" or "MEASUREMENTS", so
                // the raw array can be indexed with it.
                var measurementsKey = data.First(s => s.Path.ToLower() == MeasurementKeyName)?.Path;

                var rejectedMeasurements = new List<int>();
                // Items run in order. With 3 items where item 1 is invalid, items 0 and 2 are
                // stored and then a 400 with keys [1] is thrown, and the stored items stay stored.
                for (var i = 0; i < measurements.Count; i++)
                {
                    if (!IsValidModelState(measurements[i]))
                    {
                        rejectedMeasurements.Add(i);
                        continue;
                    }

                    var json = data[measurementsKey][i].ToString();
                    await _measurementV1Service.AddMeasurement(measurements[i], json);
                }
                if (rejectedMeasurements.Any()) {
                    throw new HttpResponseException(CreateResponseMessage(rejectedMeasurements));
                }
            }
            catch (DeviceNotFoundException e)
            {
                throw BadRequestException($"The indicator {e.DeviceId} is not registered on the tenant.");
            }
        }

        private bool IsValidModelState<T>(T data)
        {
            // ModelState belongs to the controller, so it is cleared before each item to keep the
            // previous item's errors from marking this one invalid.
            ModelState.Clear();
            Validate(data);
            return ModelState.IsValid;
        }

        private static HttpResponseMessage CreateResponseMessage(IEnumerable<int> keys)
        {
            var resultObject = new
            {
                message = "The request contains invalid keys that has not been processed",
                keys = keys.ToArray()
            };
            return new HttpResponseMessage()
            {
                StatusCode = HttpStatusCode.BadRequest,
                Content = new StringContent(JsonConvert.SerializeObject(resultObject), Encoding.UTF8, "application/json")
            };
        }
    }
}
