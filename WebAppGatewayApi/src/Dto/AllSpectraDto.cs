/*
 * Carries background, foreground and processed spectra as string lists, with the raw data as
 * nested lists, plus the SpectrumFormat set by ToAllSpectraModel.
 */
using System.Collections.Generic;
using MeasurementService.Dto;

namespace WebAppGatewayApi.Dto
{
    public class AllSpectraDto
    {
        public List<List<string>> RawBackground { get; set; }
        public List<string> Background { get; set; }
        public List<List<string>> RawForeground { get; set; }
        public List<string> Foreground { get; set; }
        public List<string> Processed { get; set; }
        public SpectrumFormat SpectrumFormat { get; set; }
    }
}
