/*
 * Turns measurement service DTOs into the gateway's response shapes and maps screen type names to
 * and from a one-byte bit field. ToMesaurementWithAllSpectraModel builds its spectra block through
 * ToAllSpectraModel, so both share the same SpectrumFormat. The screen type mapping is reversible
 * for names whose enum values are distinct bits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using MeasurementService.Dto;
using WebAppGatewayApi.Dto;
using WebAppGatewayApi.Indicators.Dto;

namespace WebAppGatewayApi.Converters
{
    internal static class DtoConverters
    {
        /// <summary>
        /// A null model gives null. A missing Background, Foreground or ProcessedSpectrum leaves
        /// its two fields null through ?. instead of throwing.
        /// </summary>
        internal static AllSpectraDto ToAllSpectraModel(this MeasurementDto model, SpectrumFormat spectrumFormat)
        {
            if (model == null)
            {
                return null;
            }

            return new AllSpectraDto
            {
                RawBackground = model.Background?.RawData,
                Background = model.Background?.Data,
                RawForeground = model.Foreground?.RawData,
                Foreground = model.Foreground?.Data,
                Processed = model.ProcessedSpectrum?.Data,
                SpectrumFormat = spectrumFormat
            };
        }

        /// <summary>
        /// A null model gives null. Otherwise model.Result is dereferenced without a check, so
        /// Result must be non-null. XnmPolynomial is copied into Polynomial.
        /// </summary>
        internal static MeasurementWithAllSpectraDto ToMesaurementWithAllSpectraModel(this MeasurementDto model, SpectrumFormat spectrumFormat)
        {
            if (model == null)
            {
                return null;
            }

            return new MeasurementWithAllSpectraDto
            {
                MeasurementType = model.MeasurementType,
                SessionNo = model.SessionNo,
                AllSpectra = model.ToAllSpectraModel(spectrumFormat),
                LaserWavelength = model.LaserWavelength,
                Polynomial = model.XnmPolynomial,
                Time = model.Time,
                DeviceSerialNumber = model.DeviceSerialNumber,
                SoftwareRelease = model.Result.SoftwareRelease
            };
        }

        /// <summary>
        /// Only spectrum is null-checked. measurement and measurement.Result are read directly, so
        /// both must be non-null. The spectrum object itself is placed in the DTO.
        /// </summary>
        internal static MeasurementWithSpectrumDto ToMesaurementWithSpectrumModel(this SpectrumDto spectrum, MeasurementDto measurement)
        {
            if (spectrum == null)
            {
                return null;
            }

            return new MeasurementWithSpectrumDto
            {
                MeasurementType = measurement.MeasurementType,
                SessionNo = measurement.SessionNo,
                Spectrum = spectrum,
                Time = measurement.Time,
                DeviceSerialNumber = measurement.DeviceSerialNumber,
                SoftwareRelease = measurement.Result.SoftwareRelease
            };
        }
    }

    public static class ScreenTypeToBitFieldMapper
    {
        /// <summary>
        /// Each parsed value is ORed into the byte, so names worth 1 and 4 give 5. Repeated names
        /// add nothing, and empty input gives 0. Enum.Parse is case-sensitive here and throws
        /// ArgumentException for an unknown name. In the default unchecked context, a value above
        /// 255 loses its high bits in the byte cast.
        /// </summary>
        public static byte MapScreenTypeToBitField(IEnumerable<string> screenTypes)
        {
            byte bitField = 0;
            foreach (var screenType in screenTypes)
            {
                bitField |= (byte)(ScreenType)Enum.Parse(typeof(ScreenType), screenType);
            }

            return bitField;
        }

        /// <summary>
        /// This runs lazily and yields every member whose bits are all set, in Enum.GetValues
        /// order. With members worth 1 and 4, the input 5 yields both names. A member worth 0
        /// matches any input, and set bits with no member are ignored.
        /// </summary>
        public static IEnumerable<string> MapBitFieldToScreenType(byte screen_type)
        {
            foreach (var screenType in Enum.GetValues(typeof(ScreenType)).Cast<ScreenType>())
                if ((screen_type & (byte)screenType) == (byte)screenType)
                    yield return screenType.ToString();
        }
    }
}
