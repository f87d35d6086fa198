/*
 * Records measurements: a batch of measurement ids, a single measurement paired with its raw data
 * string, and a set of measurement heads.
 */
using System.Threading.Tasks;
using NorviVia.Dto.Measurement;

namespace IndicatorGatewayApi.Measurement.Services
{
    public interface IMeasurementV1Service
    {
        Task AddMeasurementIds(AddMeasurementIdsV1Dto addMeasurementIdsV1Dto);
        Task AddMeasurement(AddMeasurementV1Dto measurementDto, string rawData);
        Task AddMeasurementHeads(AddMeasurementsV1Dto addMeasurementsHeadV1);
    }
}
