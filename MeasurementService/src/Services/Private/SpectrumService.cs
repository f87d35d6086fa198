using AutoMapper;
using BlobRepositoryService.Client;
using DorriNo.Common.Autofac;
using log4net;
using MeasurementService.Db.Data;
using MeasurementService.Dto;
using MeasurementService.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MeasurementService.Services.Private
{
    /// <summary>
    /// The spectrum service.
    /// </summary>
    [InstancePerDependency]
    public class SpectrumService : ISpectrumService
    {
        /// <summary>
        /// The blob repository client.
        /// </summary>
        private readonly IBlobRepositoryClient blobRepositoryClient;
 
        /// <summary>
        /// The logger.
        /// </summary>
        private readonly ILog log;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="blobRepositoryClient">The blob repository client.</param>
        /// <param name="log">The logger.</param>
        public SpectrumService(IBlobRepositoryClient blobRepositoryClient, ILog log)
        {
            this.blobRepositoryClient = blobRepositoryClient;
            this.log = log;
        }

        /// <inheritdoc/>
        public Task<IList<PointDto>> GetSpectrumPoints(Spectrum spectrum)
        {
            // Without an explicit repository, spectra are read from the tenant's repository.
            return GetSpectrumPoints(spectrum, Repository.DefaultTenant);
        }

        /// <summary>
        /// Creates list of points from <see cref="Spectrum.SpectrumDataId"/>.
        /// </summary>
        /// <param name="spectrum">The container with reference to the JCamp data.</param>
        /// <param name="repository">The storage for the JCamp data.</param>
        /// <returns>List of points to represent the given spectrum.</returns>
        public async Task<IList<PointDto>> GetSpectrumPoints(Spectrum spectrum, Repository repository)
        {
            // A null spectrum, a missing data id, a failed read and an empty blob all return null,
            // so callers cannot tell these cases apart. Read errors are logged, not thrown.
            if (spectrum == null)
            {
                return null;
            }

            SpectrumDataDto spectrumData = null;
            var spectrumDataId = spectrum.SpectrumDataId;
            if (spectrumDataId != null)
            {
                try
                {
                    // Spectrum blobs are always requested decompressed.
                    spectrumData = await this.blobRepositoryClient.GetBlobAsObject<SpectrumDataDto>(repository, spectrumDataId, decompress: true);
                }
                catch (Exception e)
                {
                    this.log.Error($"Could not read spectra {spectrumDataId}", e);
                }
            }

            if (spectrumData == null)
            {
                return null;
            }

            return spectrumData.JCampData.GetJCampXy(true);
        }

        /// <summary>
        /// Gets additional information for a <see cref="Spectrum"/>.
        /// </summary>
        /// <param name="spectrum">The unformatted spectrum data from the database.</param>
        /// <param name="spectrumFormat">Optional parameter to transform spectra to CSV.</param>
        /// <returns>The <see cref="SpectrumDto"/> with available JCamp data and processed peaks.</returns>
        private async Task<TSpectrumDto> GetSpectrumDataImpl<TSpectrumDto, TSpectrumDataDto>(Spectrum spectrum, SpectrumFormat spectrumFormat, Action<TSpectrumDto, TSpectrumDataDto> subclassMappings = null)
            where TSpectrumDto : SpectrumDto
            where TSpectrumDataDto : SpectrumDataDto
        {
            // Unlike GetSpectrumPoints, read failures here are not caught and reach the caller.
            if (spectrum == null)
            {
                return null;
            }

            // With no data id or no blob, the DTO keeps only the mapped fields, without data,
            // peaks or subclass values.
            var spectrumDto = Mapper.Map<TSpectrumDto>(spectrum);

            TSpectrumDataDto spectrumData = null;
            var spectrumDataId = spectrum.SpectrumDataId;
            if (spectrumDataId != null)
            {
                spectrumData = await this.blobRepositoryClient.GetBlobAsObject<TSpectrumDataDto>(Repository.DefaultTenant, spectrumDataId, decompress: true);
            }

            if (spectrumData != null)
            {
                // Add JCamp file and peaks additionally to the spectrum.
                spectrumDto.Data = spectrumData.JCampData.ToList();
                // Only the Csv and Txt formats convert the data. Any other format returns the JCamp
                // lines as stored.
                if (spectrumFormat == SpectrumFormat.Csv || spectrumFormat == SpectrumFormat.Txt)
                {
                    // Only transform if there are points available.
                    if (spectrumDto.Data != null)
                    {
                        // Transposed conversion is requested only for measurement confirmation
                        // spectra, a type SpectrumType does not have, so no spectrum is range-limited.
                        spectrumDto.Data = spectrumDto.Data.ToArray().GetJCampAsCsv();
                    }
                }
                spectrumDto.PeakAmplitudes = spectrumData.PeakAmplitudes;
                spectrumDto.PeakPositions = spectrumData.PeakPositions;
                // The subclass hook runs last, so it can overwrite the base fields. It runs only
                // when data was loaded.
                subclassMappings?.Invoke(spectrumDto, spectrumData);
            }

            return spectrumDto;
        }
        
        /// <inheritdoc/>
        public async Task<SpectrumDto> GetSpectrumData(Spectrum spectrum, SpectrumFormat spectrumFormat)
        {
            return await this.GetSpectrumDataImpl<SpectrumDto, SpectrumDataDto>(spectrum, spectrumFormat);
        }

        /// <inheritdoc/>
        public async Task<SensorSpectrumDto> GetSensorSpectrumData(Spectrum spectrum, SpectrumFormat spectrumFormat)
        {
            return await this.GetSpectrumDataImpl<SensorSpectrumDto, SensorSpectrumDataDto>(spectrum, spectrumFormat, (spectrumDto, spectrumData) =>
            {
                // RawData stays null when the blob has no raw JCamp data.
                spectrumDto.RawData = spectrumData.RawJCampData?.Select(c => c.ToList()).ToList();

                if (spectrumFormat == SpectrumFormat.Csv || spectrumFormat == SpectrumFormat.Txt)
                {
                    // Only transform if there are points available.
                    if (spectrumDto.RawData != null)
                    {
                        // Each raw block is converted on its own, giving one CSV block per raw
                        // block.
                        spectrumDto.RawData = spectrumDto.RawData.Select(c => c.ToArray().GetJCampAsCsv()).ToList();
                    }
                }
            });
        }
    }
}
