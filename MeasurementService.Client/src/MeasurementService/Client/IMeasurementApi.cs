/*
 * Declares a RestEase client for measurements. Ids and measurements are posted in bulk DTOs, a
 * paged list can be fetched, and a single measurement can be read in detail, at a given version,
 * or in full with spectra in a chosen format.
 */
using RestEase;
using System.Threading.Tasks;
using MeasurementService.Dto;

namespace MeasurementService.Client
{
    public interface IMeasurementApi
    {
        [Post("/api/measurements/ids")]
        Task AddMeasurementIds([Body]AddMeasurementIdsDto addMeasurementIdsDto);

        [Post("/api/measurements")]
        Task AddMeasurement([Body]AddMeasurementsDto measurementDtos);

        /// <summary>
        /// These unattributed parameters go out as query entries. The defaults ask for everything
        /// from index 0, ordered by time ascending, with no filter.
        /// </summary>
        [Get("/api/measurements/list")]
        Task<MeasurementInfoListDto> GetMeasurementInfoList(int fromIndex = 0, int length = int.MaxValue, string orderBy = "time",
                           bool orderByDesc = false, string filter = null);

        [Get("/api/measurements/{measurementId}")]
        Task<MeasurementDetailsDto> GetMeasurement([Path] string measurementId);

        [Get("/api/measurements/{measurementId}/{version}")]
        Task<MeasurementDetailsDto> GetMeasurement([Path] string measurementId, [Path] int? version);

        [Get("/api/measurements/{measurementId}/full/{spectrumFormat}")]
        Task<MeasurementDto> GetFullMeasurement([Path] string measurementId, [Path] SpectrumFormat spectrumFormat);

        [Put("/api/measurements/{measurementId}")]
        Task UpdateMeasurement([Path] string measurementId, [Body]UpdateMeasurementDto dto);

        /// <summary>
        /// spectrumFormat is a plain string here, not the SpectrumFormat type that
        /// GetFullMeasurement takes.
        /// </summary>
        [Get("/api/measurements/{measurementId}/processedSpectrum/{spectrumFormat}")]
        Task<SpectrumDto> GetProcessedSpectrum([Path] string measurementId, [Path] string spectrumFormat);
    }
}
