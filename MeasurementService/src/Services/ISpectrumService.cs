using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using MeasurementService.Db.Data;
using MeasurementService.Dto;
using BlobRepositoryService.Client;

namespace MeasurementService.Services
{
    /// <summary>
    /// Every method is asynchronous because spectrum data comes from a blob repository.
    /// GetSpectrumPoints either uses the backing repository or takes an explicit Repository.
    /// GetSpectrumData and GetSensorSpectrumData both take a SpectrumFormat but return different
    /// DTO types. Only the documentation of GetSpectrumData says it fetches from the backing
    /// repository.
    /// </summary>
    public interface ISpectrumService
    {
        /// <summary>
        /// Gets a <see cref="PointDto"/> list projection of a spectrum. Data is fetched from the backing blob 
        /// repository.
        /// </summary>
        /// <param name="spectrum"></param>
        /// <returns></returns>
        Task<IList<PointDto>> GetSpectrumPoints(Spectrum spectrum);

        /// <summary>
        /// Gets a <see cref="PointDto"/> list projection of a spectrum. Data is fetched from the 
        /// indicated blob repository.
        /// </summary>
        /// <param name="spectrum"></param>
        /// <param name="repository"></param>
        /// <returns></returns>
        Task<IList<PointDto>> GetSpectrumPoints(Spectrum spectrum, Repository repository);

        /// <summary>
        /// Converts a <see cref="MeasurementService.Db.Data.Spectrum"/> to a Dto, which adds some info
        /// to the spectrum that is not exposed in the database. Data is fetched from the backing 
        /// blob repository.
        /// </summary>
        /// <param name="spectrum"></param>
        /// <param name="spectrumFormat"></param>
        /// <returns></returns>
        Task<SpectrumDto> GetSpectrumData(Spectrum spectrum, SpectrumFormat spectrumFormat);

        /// <summary>
        /// Converts a <see cref="MeasurementService.Db.Data.Spectrum"/> to a Dto, which adds some info
        /// to the spectrum that is not exposed in the database.
        /// </summary>
        /// <param name="spectrum"></param>
        /// <param name="spectrumFormat"></param>
        /// <returns></returns>
        Task<SensorSpectrumDto> GetSensorSpectrumData(Spectrum spectrum, SpectrumFormat spectrumFormat);
    }
}
