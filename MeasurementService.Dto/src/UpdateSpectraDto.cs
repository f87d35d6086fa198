/*
 * A spectra update for one measurement, found by MeasurementId. All three spectra are plain
 * SpectrumDto, so none carries RawData.
 */
namespace MeasurementService.Dto
{
    public class UpdateSpectraDto
    {
        public string MeasurementId { get; set; }
        public SpectrumDto Background { get; set; }
        public SpectrumDto Foreground { get; set; }
        public SpectrumDto ProcessedSpectrum { get; set; }
    }
}
