/*
 * Translates measurement data between the NorviVia V1 contract types and the MeasurementService
 * types by registering AutoMapper maps, mostly in the inbound direction: measurements, spectra,
 * substance records, results, calibrations and result matches. LibraryMapping registers the
 * outbound maps that turn factory library items and their measurement and substance data into V1
 * structures. The private and static converter methods are passed to MapFrom or AfterMap and run
 * once per mapped object. BackgroundConverter, ForegroundConverter and the AfterMap callback call
 * the static Mapper, so that static instance must already be configured with this profile before
 * any MeasurementV1Dto or MeasurementResultV1Dto is mapped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using DorriNo.Common.Utils;
using MeasurementService.Dto;
using NorviVia.Dto.Measurement;
using AggregationState = MeasurementService.Dto.AggregationState;
using IndicatorAggregationState = NorviVia.Dto.Measurement.AggregationState;
using ExposureMode = MeasurementService.Dto.ExposureMode;
using IndicatorExposureMode = NorviVia.Dto.Measurement.ExposureModeV1;
using IndicatorSpectrumQualityDto = NorviVia.Dto.Measurement.SpectrumQualityV1Dto;
using ResultId = MeasurementService.Dto.ResultId;
using ResultShift = MeasurementService.Dto.ResultShift;
using IndicatorMeasurementType = NorviVia.Dto.Measurement.SpectrumTypeV1;

namespace IndicatorGatewayApi.Measurement.Converters
{
    /// <summary>
    /// AutoMapper profile whose maps are all registered by the constructor, so adding this profile
    /// to a configuration makes both the inbound and the library maps available.
    /// </summary>
    public class MeasurementMappingProfile : Profile
    {
        /// <summary>
        /// Each CreateMap here registers only a map definition. The converter methods it names are
        /// not run until an actual mapping takes place.
        /// </summary>
        public MeasurementMappingProfile()
        {
            // Each measurement id loses its first four characters, so "101-abc" becomes "abc".
            // Every id must be at least four characters long, or Substring throws.
            CreateMap<AddMeasurementIdsV1Dto, AddMeasurementIdsDto>()
                .ForMember(m => m.MeasurementIds, o => o.MapFrom(s => s.MeasurementIds.Select(id => id.Substring(4))));
            
            // Flattens the nested Context, Sensor and Spectra parts of a V1 measurement into one
            // flat MeasurementDto. The ignored members have no source here and keep their
            // defaults.
            CreateMap<MeasurementV1Dto, MeasurementDto>()
                .ForMember(m => m.AggregationState, o => o.MapFrom(s => s.EntryCompoundInfo.EntryAggregationState))
                .ForMember(m => m.Notes, o => o.Ignore())
                .ForMember(m => m.Id, o => o.MapFrom(s => s.EntryId.Substring(4)))
                .ForMember(m => m.Version, o => o.MapFrom(s => s.EntryVersion))
                .ForMember(m => m.MeasurementType, o => o.MapFrom(s => s.EntrySpectrumType))
                .ForMember(m => m.CTemp, o => o.Ignore())
                .ForMember(m => m.Cm1Resolution, o => o.MapFrom(s => s.Context.EntryCm1Resolution))
                .ForMember(m => m.Geolocation, o => o.MapFrom(s => s.Context.EntryGeolocation))
                .ForMember(m => m.DeviceId, o => o.MapFrom(s => s.Context.EntryInstrumentId))
                .ForMember(m => m.DeviceSerialNumber, o => o.Ignore())
                .ForMember(m => m.KpaPressure, o => o.MapFrom(s => s.Context.EntryKpaPressure))
                .ForMember(m => m.LaserWavelength, o => o.MapFrom(s => s.Context.EntryLaserWavelength))
                .ForMember(m => m.Location, o => o.MapFrom(s => s.Context.EntryLocation))
                .ForMember(m => m.MwLaserPower, o => o.MapFrom(s => s.Context.EntryMwLaserPower))
                .ForMember(m => m.NmResolution, o => o.MapFrom(s => s.Context.EntryNmResolution))
                .ForMember(m => m.NoScans, o => o.MapFrom(s => s.Context.EntryNoScans))
                .ForMember(m => m.ExposureMode, o => o.MapFrom(s => s.Context.EntryExposureMode))
                .ForMember(m => m.RHumidity, o => o.MapFrom(s => s.Context.EntryRHumidity))
                .ForMember(m => m.Spectroscopist, o => o.MapFrom(s => s.Context.EntrySpectroscopist))
                .ForMember(m => m.Time, o => o.MapFrom(TimeConverter))
                .ForMember(m => m.TotScanTime, o => o.MapFrom(s => s.Context.EntryTotScanTime))
                .ForMember(m => m.NistPolynomial, o => o.MapFrom(s => s.Sensor.NistPolynomial))
                .ForMember(m => m.XnmPolynomial, o => o.MapFrom(s => s.Sensor.XnmPolynomial))
                .ForMember(m => m.Background, o => o.MapFrom(BackgroundConverter))
                .ForMember(m => m.Foreground, o => o.MapFrom(ForegroundConverter))
                .ForMember(m => m.ProcessedSpectrum, o => o.MapFrom(s => s.Spectra.ProcessedSpectrum != null ? s.Spectra.ProcessedSpectrum.FirstOrDefault() : null))
                .ForMember(m => m.SessionNo, o => o.MapFrom(s => s.Spectra.SessionNumber))
                .ForMember(m => m.Tag, o => o.Ignore());

            // Spectrum quality values are lifted from the nested SpectrumQuality object onto the
            // flat SpectrumDto.
            CreateMap<SpectrumV1Dto, SpectrumDto>()
                .ForMember(m => m.FluorescenceStrength, o => o.MapFrom(s => s.SpectrumQuality.FluorescenceStrength))
                .ForMember(m => m.SignalStrength, o => o.MapFrom(s => s.SpectrumQuality.SignalStrength))
                .ForMember(m => m.Snr, o => o.MapFrom(s => s.SpectrumQuality.Snr));

            // IncludeBase reuses the quality flattening from the SpectrumDto map. RawData is
            // ignored here because BackgroundConverter and ForegroundConverter fill it from the
            // measurement's Sensor data after this map has run.
            CreateMap<SpectrumV1Dto, SensorSpectrumDto>()
                .IncludeBase<SpectrumV1Dto, SpectrumDto>()
                .ForMember(m => m.RawData, o => o.Ignore());
            
            // A minified spectrum carries no quality values. Its packed Data string is rebuilt
            // into JCAMP lines by CreateJcampDataFromMinified.
            CreateMap<MinifiedSpectrumV1Dto, SpectrumDto>()
                .ForMember(m => m.FluorescenceStrength, o => o.Ignore())
                .ForMember(m => m.SignalStrength, o => o.Ignore())
                .ForMember(m => m.Snr, o => o.Ignore())
                .ForMember(m => m.Data, o => o.MapFrom(CreateJcampDataFromMinified));

            // CustomData is mapped from the whole record through the SubstanceCustomDataDto map
            // below. RegulatoryType arrives as a hex string and is stored as an int through
            // HexHelper, which is the reverse of the ToHex calls in LibraryMapping.
            CreateMap<SubstanceInformationRecordV1Dto, SubstanceDataDto>()
                .ForMember(m => m.CustomData, o => o.MapFrom(s => s))
                .ForMember(m => m.DataTypes, o => o.MapFrom(s => s.EntrySubstanceInfoList))
                .ForMember(m => m.Language, o => o.MapFrom(s => LanguageConverter.FromIndicatorLanguage(s.EntryLanguage)))
                .ForMember(m => m.CasList, o => o.MapFrom(s => s.EntrySubstanceBasicInfo.EntryCasList))
                .ForMember(m => m.Name, o => o.MapFrom(s => s.EntrySubstanceBasicInfo.EntryName))
                .ForMember(m => m.Notes, o => o.MapFrom(s => s.EntrySubstanceBasicInfo.EntryNotes))
                .ForMember(m => m.ReferenceUriList, o => o.MapFrom(s => s.EntrySubstanceBasicInfo.EntryReferenceUriList))
                .ForMember(m => m.RegulatoryType, o => o.MapFrom(s => HexHelper.HexToInt(s.EntrySubstanceBasicInfo.EntryRegulatoryType)))
                .ForMember(m => m.SynonymList, o => o.MapFrom(s => s.EntrySubstanceBasicInfo.EntrySynonymList))
                .ForMember(m => m.GhsData, o => o.MapFrom(s => s.EntrySubstanceInfo.EntryGhsInfo));

            // Target of the CustomData member above; only the custom info content is carried over.
            CreateMap<SubstanceInformationRecordV1Dto, SubstanceCustomDataDto>()
                .ForMember(m => m.Content, o => o.MapFrom(s => s.EntrySubstanceInfo.EntryCustomInfo));

            // The sixteen numbered safety data sections are flattened from EntryGhsSections onto
            // the destination. The reverse map in LibraryMapping regroups them by matching member
            // names.
            CreateMap<SubstanceInformationGhsInfoV1Dto, SubstanceGhsDataDto>()
                .ForMember(m => m.GhsVersion, o => o.MapFrom(s => s.EntryGhsVersion))
                .ForMember(m => m.GhsSignalWord, o => o.MapFrom(s => s.EntryGhsSignalWord))
                .ForMember(m => m.GhsClassification, o => o.MapFrom(s => s.EntryGhsClassification))
                .ForMember(m => m.GhsPrecautionary, o => o.MapFrom(s => s.EntryGhsPrecautionary))
                .ForMember(m => m._1_Identification, o => o.MapFrom(s => s.EntryGhsSections._1_Identification))
                .ForMember(m => m._2_Hazards, o => o.MapFrom(s => s.EntryGhsSections._2_Hazards))
                .ForMember(m => m._3_Composition, o => o.MapFrom(s => s.EntryGhsSections._3_Composition))
                .ForMember(m => m._4_First_Aid, o => o.MapFrom(s => s.EntryGhsSections._4_First_Aid))
                .ForMember(m => m._5_Fire_Fighting, o => o.MapFrom(s => s.EntryGhsSections._5_Fire_Fighting))
                .ForMember(m => m._6_Release, o => o.MapFrom(s => s.EntryGhsSections._6_Release))
                .ForMember(m => m._7_Handling, o => o.MapFrom(s => s.EntryGhsSections._7_Handling))
                .ForMember(m => m._8_ExposureCtrl, o => o.MapFrom(s => s.EntryGhsSections._8_ExposureCtrl))
                .ForMember(m => m._9_Properties, o => o.MapFrom(s => s.EntryGhsSections._9_Properties))
                .ForMember(m => m._10_Stability, o => o.MapFrom(s => s.EntryGhsSections._10_Stability))
                .ForMember(m => m._11_Toxicological, o => o.MapFrom(s => s.EntryGhsSections._11_Toxicological))
                .ForMember(m => m._12_Ecological, o => o.MapFrom(s => s.EntryGhsSections._12_Ecological))
                .ForMember(m => m._13_Disposal, o => o.MapFrom(s => s.EntryGhsSections._13_Disposal))
                .ForMember(m => m._14_Transport, o => o.MapFrom(s => s.EntryGhsSections._14_Transport))
                .ForMember(m => m._15_Regulatory, o => o.MapFrom(s => s.EntryGhsSections._15_Regulatory))
                .ForMember(m => m._16_Other, o => o.MapFrom(s => s.EntryGhsSections._16_Other));

            // No ForMember calls are given, so these two maps rely on members having the same
            // names in source and destination.
            CreateMap<SubstanceGhsClassificationV1Dto, SubstanceGhsClassificationDto>();
            CreateMap<SubstanceGhsPrecautionaryV1Dto, SubstanceGhsPrecautionaryDto>();
            
            // Members that read from Screen, Verify, AddSubstance or Identify are guarded by
            // conditions, so a missing part leaves the destination member at its default instead
            // of being read. StatusId and StatusShift fall back to ResultId.Ok and
            // ResultShift.None when the source value is null.
            CreateMap<MeasurementResultV1Dto, MeasurementResultDto>()
                .ForMember(m => m.ErrorCode, o => o.MapFrom(s => HexHelper.HexToInt(s.ErrorCode)))
                .ForMember(m => m.LibraryIdList, o => o.MapFrom(s => s.SpectraDbIdList))
                .ForMember(m => m.ResultMatches, o => o.Ignore())
                .ForMember(m => m.ResultSelectedSolution, o => o.MapFrom(ResultSelectedSolutionConverter))
                .ForMember(m => m.LocalLibraryId, o =>
                {
                    // Without this condition the MapFrom below would read LocalLibraryStatus from
                    // a null AddSubstance.
                    o.Condition(c => c.AddSubstance != null);
                    o.MapFrom(s => s.AddSubstance.LocalLibraryStatus.LibraryId);
                })
                .ForMember(m => m.LocalLibraryTitle, o =>
                {
                    o.Condition(c => c.AddSubstance != null);
                    o.MapFrom(s => s.AddSubstance.LocalLibraryStatus.LibraryTitle);
                })
                .ForMember(m => m.IdentifyScore, o => o.MapFrom(IdentifyScoreConverter))
                .ForMember(m => m.ScreenPassLimit, o =>
                {
                    o.Condition(c => c.Screen != null);
                    o.MapFrom(s => s.Screen.ScreenPassLimit);
                })
                .ForMember(m => m.ScreenType, o =>
                {
                    o.Condition(c => c.Screen != null);
                    o.MapFrom(s => s.Screen.ScreenType);
                })
                .ForMember(m => m.VerifyTarget, o =>
                {
                    o.Condition(c => c.Verify != null);
                    o.MapFrom(s => s.Verify.VerifyTarget);
                })
                .ForMember(m => m.IsMixture, o =>
                {
                    // The condition only checks Identify. The MapFrom still yields null when
                    // Identify exists but has no mixture solution.
                    o.Condition(c => c.Identify != null);
                    o.MapFrom(s => s.Identify != null && s.Identify.MixtureCompoundSolution != null ?
                        s.Identify.MixtureCompoundSolution : null);
                })
                .ForMember(m => m.ScreenMixturesSpectrum, o =>
                {
                    // Only the first mixture solution spectrum is kept.
                    o.Condition(c => c.Identify?.MixtureCompoundSolution != null);
                    o.MapFrom(s => s.Identify.MixtureCompoundSolution.MixturesSolutionSpectrum.FirstOrDefault());
                })
                .ForMember(m => m.StatusId, o => o.NullSubstitute(ResultId.Ok))
                .ForMember(m => m.StatusShift, o => o.NullSubstitute(ResultShift.None))
                .AfterMap((measurementResultV1Dto, measurementResultDto) =>
                {
                    // ResultMatches is ignored in the member maps and set here, after the other
                    // members are mapped. The match list chosen by ResultMatchesConverter is
                    // mapped item by item through the static Mapper. The member becomes null when
                    // no solution part is present.
                    measurementResultDto.ResultMatches = ResultMatchesConverter(measurementResultV1Dto)
                        ?.Select(Mapper.Map<MeasurementResultMatchDto>).ToList();
                });
            
            // Flattens the new and current calibrations into prefixed members, one set of
            // wavelength, reference peaks and score for each.
            CreateMap<CalibrateV1Dto, CalibrateDto>()
                .ForMember(m => m.NewCalibrationLaserWavelength, o => o.MapFrom(s => s.NewCalibration.LaserWavelength))
                .ForMember(m => m.NewCalibrationReferencePeaks, o => o.MapFrom(s => s.NewCalibration.EstimatedReferencePeaks))
                .ForMember(m => m.NewCalibrationScore, o => o.MapFrom(s => s.NewCalibration.Score))
                .ForMember(m => m.CurrentCalibrationLaserWavelength, o => o.MapFrom(s => s.CurrentCalibration.LaserWavelength))
                .ForMember(m => m.CurrentCalibrationReferencePeaks, o => o.MapFrom(s => s.CurrentCalibration.EstimatedReferencePeaks))
                .ForMember(m => m.CurrentCalibrationScore, o => o.MapFrom(s => s.CurrentCalibration.Score));
            
            // Library ids lose their first four characters, just as the measurement ids do above.
            CreateMap<MeasurementResultMatchV1Dto, MeasurementResultMatchDto>()
                .ForMember(m => m.LibraryItemId, o => o.MapFrom(s => s.EntryReferenceSpectrumId.Substring(4)))
                .ForMember(m => m.LibraryId, o => o.MapFrom(s => s.EntrySpectrumLibraryId.Substring(4)))
                .ForMember(m => m.LibraryVersion, o => o.MapFrom(s => s.EntrySpectrumLibraryVersion))
                .ForMember(m => m.ReferenceSpectrum, o => o.MapFrom(s => s.EntryReferenceSpectrum));

            // The outbound library maps are registered on the same profile, so one configuration
            // covers both directions.
            LibraryMapping();
        }
        
        /// <summary>
        /// The packed Data string holds space-separated integers. The first is the first X, the
        /// second is the X step, and the rest are Y values. The result is an array of JCAMP-DX
        /// lines that is mapped into SpectrumDto.Data.
        /// </summary>
        private object CreateJcampDataFromMinified(MinifiedSpectrumV1Dto minifiedSpectrumV1Dto, object c)
        {
            // RemoveEmptyEntries lets repeated spaces pass. int.Parse throws on any token that is
            // not an integer, and at least two integers are needed for the indexing below.
            var data = minifiedSpectrumV1Dto.Data.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(int.Parse).ToList();
                
            // Skipping the first two values leaves only the Y values.
            var dataValues = data.Skip(2).ToList();
            
            // These values are written back unchanged as the FIRSTX and DELTAX headers.
            var firstX = data[0];
            var deltaX = data[1];
            // lastX is firstX plus (count minus one) times deltaX. For example, "100 2 5 6 7" gives
            // FIRSTX=100, DELTAX=2, LASTX=104 and the data line "100 5 6 7".
            var lastX = firstX + (dataValues.Count() - 1) * deltaX;

            // XYDATA=(X++(Y..Y)) means that we have one X value and multiple Ys 
            var jcampData = new[] { $"##DELTAX={deltaX}", $"##FIRSTX={firstX}", $"##LASTX={lastX}", "##XYDATA=(X++(Y..Y))", $"{firstX} " + string.Join(" ",dataValues), "##END="};

            // The lines are returned in header, data and then end order, as an array of strings.
            return jcampData;
        }
        
        /// <summary>
        /// Registers the maps that build V1 structures from factory library items, their
        /// measurement data and their substance data.
        /// </summary>
        private void LibraryMapping()
        {
            // The action id list always holds a single entry: the item id with a "101-" prefix.
            // The CAS list and regulatory type come from the first SubstanceData entry, which must
            // exist or First throws. Name, notes, URIs and synonyms come from the entry in the
            // item's default language through GetSubstanceData.
            CreateMap<FactoryLibraryItemDto, MeasurementCompoundInfoV1Dto>()
                .ForMember(m => m.EntryAggregationState, o => o.MapFrom(s => s.MeasurementData.AggregationState))
                .ForMember(m => m.EntryActionIdList, o => o.MapFrom(s => new[] { $"101-{s.Id}" }))
                .ForMember(m => m.EntryCategoryList, o => o.MapFrom(s => s.CategoryIds))
                .ForMember(m => m.EntryCasList, o => o.MapFrom(s => s.SubstanceData.First().CasList))
                .ForMember(m => m.EntryRegulatoryType, o => o.MapFrom(s => HexHelper.ToHex(s.SubstanceData.First().RegulatoryType)))
                .ForMember(m => m.EntryName, o => o.MapFrom(s => GetSubstanceData(s).Name))
                .ForMember(m => m.EntryNotes, o => o.MapFrom(s => GetSubstanceData(s).Notes))
                .ForMember(m => m.EntryReferenceUriList, o => o.MapFrom(s => GetSubstanceData(s).ReferenceUriList))
                .ForMember(m => m.EntrySynonymList, o => o.MapFrom(s => GetSubstanceData(s).SynonymList));

            // Turns flat measurement data back into the nested V1 context. EntryTime goes through
            // the DateTimeOffset map below.
            CreateMap<MeasurementDataDto, MeasurementContextV1Dto>()
                .ForMember(m => m.EntryCTemp, o => o.Ignore())
                .ForMember(m => m.EntryCm1Resolution, o => o.MapFrom(s => s.Cm1Resolution))
                .ForMember(m => m.EntryGeolocation, o => o.MapFrom(s => s.Geolocation))
                .ForMember(m => m.EntryInstrumentId, o => o.MapFrom(s => s.DeviceId))
                .ForMember(m => m.EntryKpaPressure, o => o.MapFrom(s => s.KpaPressure))
                .ForMember(m => m.EntryLaserWavelength, o => o.MapFrom(s => s.LaserWavelength))
                .ForMember(m => m.EntryLocation, o => o.MapFrom(s => s.Location))
                .ForMember(m => m.EntryMwLaserPower, o => o.MapFrom(s => s.MwLaserPower))
                .ForMember(m => m.EntryNmResolution, o => o.MapFrom(s => s.NmResolution))
                .ForMember(m => m.EntryNoScans, o => o.MapFrom(s => s.NoScans))
                .ForMember(m => m.EntryExposureMode, o => o.MapFrom(s => s.ExposureMode))
                .ForMember(m => m.EntryRHumidity, o => o.MapFrom(s => s.RHumidity))
                .ForMember(m => m.EntrySpectroscopist, o => o.MapFrom(s => s.Spectroscopist))
                .ForMember(m => m.EntryTime, o => o.MapFrom(s => s.Time))
                .ForMember(m => m.EntryTotScanTime, o => o.MapFrom(s => s.TotScanTime));

            // EntryTimeLocal takes the clock time with the offset dropped, and EntryTimeUtc takes
            // the same instant in UTC. TimeConverter recovers the offset from the difference
            // between the two.
            CreateMap<DateTimeOffset, MeasurementTimeV1Dto>()
                .ForMember(m => m.EntryTimeLocal, o => o.MapFrom(s => s.DateTime))
                .ForMember(m => m.EntryTimeUtc, o => o.MapFrom(s => s.UtcDateTime));
            
            // Background and Foreground are ignored, so these lists stay unset in the V1 sensor
            // and spectra objects built here.
            CreateMap<MeasurementDataDto, SensorV1Dto>()
                .ForMember(m => m.Background, o => o.Ignore())
                .ForMember(m => m.Foreground, o => o.Ignore())
                .ForMember(m => m.SessionNumber, o => o.MapFrom(s => s.SessionNo));
            
            // ProcessedSpectrum becomes a one-element array built from the whole measurement data
            // object. On the inbound side only the first element is read back.
            CreateMap<MeasurementDataDto, SpectraV1Dto>()
                .ForMember(m => m.Background, o => o.Ignore())
                .ForMember(m => m.Foreground, o => o.Ignore())
                .ForMember(m => m.ProcessedSpectrum, o => o.MapFrom(s => new [] { s }))
                .ForMember(m => m.SessionNumber, o => o.MapFrom(s => s.SessionNo));

            // SpectrumQuality is filled from the same flat SpectrumDto through the quality map on
            // the next line, which undoes the flattening done inbound.
            CreateMap<SpectrumDto, SpectrumV1Dto>()
                .ForMember(m => m.SpectrumQuality, o => o.MapFrom(s => s));

            // Relies on members having matching names.
            CreateMap<SpectrumDto, IndicatorSpectrumQualityDto>();

            // Spectra ids and categories are not available from SubstanceDataDto, so they are left
            // unset. RegulatoryType goes back to hex through HexHelper.ToHex.
            CreateMap<SubstanceDataDto, BasicSubstanceInformationV1Dto>()
                .ForMember(m => m.EntrySpectraIdList, o => o.Ignore())
                .ForMember(m => m.EntryCategoryList, o => o.Ignore())
                .ForMember(m => m.EntryCasList, o => o.MapFrom(s => s.CasList))
                .ForMember(m => m.EntryName, o => o.MapFrom(s => s.Name))
                .ForMember(m => m.EntryNotes, o => o.MapFrom(s => s.Notes))
                .ForMember(m => m.EntryReferenceUriList, o => o.MapFrom(s => s.ReferenceUriList))
                .ForMember(m => m.EntryRegulatoryType, o => o.MapFrom(s => HexHelper.ToHex(s.RegulatoryType)))
                .ForMember(m => m.EntrySynonymList, o => o.MapFrom(s => s.SynonymList));

            // NFPA info has no source in SubstanceDataDto and is ignored.
            CreateMap<SubstanceDataDto, SubstanceInformationV1Dto>()
                .ForMember(m => m.EntryCustomInfo, o => o.MapFrom(s => s.CustomData.Content))
                .ForMember(m => m.EntryGhsInfo, o => o.MapFrom(s => s.GhsData))
                .ForMember(m => m.EntryNfpaInfo, o => o.Ignore());

            // EntryGhsSections is mapped from the whole flat object, so the sixteen section
            // members are regrouped by the map on the line after the next.
            CreateMap<SubstanceGhsDataDto, SubstanceInformationGhsInfoV1Dto>()
                .ForMember(m => m.EntryGhsClassification, o => o.MapFrom(s => s.GhsClassification))
                .ForMember(m => m.EntryGhsPrecautionary, o => o.MapFrom(s => s.GhsPrecautionary))
                .ForMember(m => m.EntryGhsSections, o => o.MapFrom(s => s))
                .ForMember(m => m.EntryGhsSignalWord, o => o.MapFrom(s => s.GhsSignalWord))
                .ForMember(m => m.EntryGhsVersion, o => o.MapFrom(s => s.GhsVersion));

            // Relies on the numbered section members having the same names on both sides.
            CreateMap<SubstanceGhsDataDto, SubstanceInformationGhsSectionsV1Dto>();
            CreateMap<SubstanceGhsClassificationDto, SubstanceGhsClassificationV1Dto>();
            CreateMap<SubstanceGhsPrecautionaryDto, SubstanceGhsPrecautionaryV1Dto>();
        }

        /// <summary>
        /// Sorting on a bool puts true first, and OrderByDescending keeps the original order among
        /// ties. The result is therefore the first entry in the default language, or else the first
        /// entry overall. For example, with languages [de, en] and default en, the en entry is
        /// returned. An empty list gives null.
        /// </summary>
        private SubstanceDataDto GetSubstanceData(FactoryLibraryItemDto item)
        {
            return item.SubstanceData.OrderByDescending(sd => sd.Language == item.DefaultLanguage).FirstOrDefault();
        }

        /// <summary>
        /// Builds a DateTimeOffset from the local and UTC times stored in the V1 context.
        /// </summary>
        private object TimeConverter(MeasurementV1Dto measurementV1Dto, object c)
        {
            // The kind is set to Unspecified because the DateTimeOffset constructor rejects a Utc
            // or Local kind whose offset does not match that kind.
            var localDateTime = DateTime.SpecifyKind(measurementV1Dto.Context.EntryTime.EntryTimeLocal, DateTimeKind.Unspecified);

            // The offset is local minus UTC, rounded to whole minutes as DateTimeOffset requires.
            // For example, local 14:30 and UTC 12:30 give an offset of +120 minutes.
            return new DateTimeOffset(localDateTime, 
                TimeSpan.FromMinutes(Math.Round((localDateTime - measurementV1Dto.Context.EntryTime.EntryTimeUtc).TotalMinutes)));
        }

        /// <summary>
        /// Public and static, with an optional context, so it can be called outside a mapping as
        /// well. Maps the first background spectrum and attaches the sensor's raw background data.
        /// </summary>
        public static object BackgroundConverter(MeasurementV1Dto measurementV1Dto, object c = null)
        {
            // Only the first background spectrum is used, and a missing list gives a null source.
            var backgroundDto = Mapper.Map<SensorSpectrumDto>(measurementV1Dto.Spectra.Background?.FirstOrDefault());
            // RawData is set only when a spectrum was produced, so a missing background spectrum
            // returns null.
            if (backgroundDto != null)
            {
                // The raw data is null when the measurement has no Sensor part.
                backgroundDto.RawData = measurementV1Dto.Sensor?.Background;
            }

            return backgroundDto;
        }
        
        /// <summary>
        /// Same steps as BackgroundConverter, applied to the foreground spectrum and the sensor's
        /// raw foreground data.
        /// </summary>
        public static object ForegroundConverter(MeasurementV1Dto measurementV1Dto, object c = null)
        {
            // Only the first foreground spectrum is used.
            var foregroundDto = Mapper.Map<SensorSpectrumDto>(measurementV1Dto.Spectra.Foreground?.FirstOrDefault());
            if (foregroundDto != null)
            {
                foregroundDto.RawData = measurementV1Dto.Sensor?.Foreground;
            }

            return foregroundDto;
        }

        /// <summary>
        /// Picks the match list from the first solution part present, in this order: single
        /// identify, mixture identify, screen, verify, calibrate. Only the first list in that
        /// part's Matches is used.
        /// </summary>
        private IList<MeasurementResultMatchV1Dto> ResultMatchesConverter(MeasurementResultV1Dto dto)
        {
            // Stays null when none of the parts is present, and AfterMap then sets ResultMatches
            // to null.
            IList<MeasurementResultMatchV1Dto> resultsMatches = null;
            
            // A single-compound solution is checked first, so it wins over a mixture solution when
            // both exist.
            if (dto.Identify?.SingleCompoundSolution != null)
            {
                resultsMatches = dto.Identify.SingleCompoundSolution.Matches.FirstOrDefault();
            }
            else if (dto.Identify?.MixtureCompoundSolution != null)
            {
                resultsMatches = dto.Identify.MixtureCompoundSolution.Matches.FirstOrDefault();
            }
            else if (dto.Screen != null)
            {
                resultsMatches = dto.Screen.Matches.FirstOrDefault();
            }
            else if (dto.Verify != null)
            {
                resultsMatches = dto.Verify.Matches.FirstOrDefault();
            }
            else if (dto.Calibrate != null)
            {
                resultsMatches = dto.Calibrate.Matches.FirstOrDefault();
            }

            // A null return leaves ResultMatches null in AfterMap, because of the null-conditional
            // call there.
            return resultsMatches;
        }

        /// <summary>
        /// The score comes from the single-compound solution first, then from the mixture solution.
        /// </summary>
        private object IdentifyScoreConverter(MeasurementResultV1Dto dto, object c)
        {
            if (dto.Identify?.SingleCompoundSolution != null)
            {
                return dto.Identify.SingleCompoundSolution.SingleScore;
            }
            
            if (dto.Identify?.MixtureCompoundSolution != null)
            {
                return dto.Identify.MixtureCompoundSolution.MixturesScore;
            }

            // Screen, verify and calibrate results have no identify score, so the member is null
            // for them.
            return null;
        }
        
        /// <summary>
        /// Uses the same order as the match selection, but only identify and screen parts carry a
        /// selected solution.
        /// </summary>
        private object ResultSelectedSolutionConverter(MeasurementResultV1Dto dto, object c)
        {
            if (dto.Identify?.SingleCompoundSolution != null)
            {
                return dto.Identify.SingleCompoundSolution.SelectedSolution;
            }
            
            if (dto.Identify?.MixtureCompoundSolution != null)
            {
                return dto.Identify.MixtureCompoundSolution.SelectedSolution;
            }
            
            if (dto.Screen != null)
            {
                return dto.Screen.SelectedSolution;
            }
            
            // Verify and calibrate results, and results with no parts at all, get a null selected
            // solution.
            return null;
        }
    }
}
