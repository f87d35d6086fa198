/*
 * Registers AutoMapper maps that move substance and measurement data between the service's own
 * DTOs and the versioned V1 exchange DTOs, with substance records mapped both ways.
 * LibraryExportMapping adds every map to the configuration expression it receives, so the maps
 * only take effect in a mapper built from that configuration afterwards. Nested targets are filled
 * by chaining: a member mapped from the whole source, or from a sub-object, is resolved through
 * another map declared in this method. Such members therefore depend on their companion map
 * existing here. Many export fields are fixed values or fresh empty lists instead of source data.
 */
using AutoMapper;
using NorviVia.Dto.Measurement;
using System.Collections.Generic;
using System.Linq;

namespace MeasurementService
{
	public partial class MapperConfig
	{
		/// <summary>
		/// Declares only maps and returns nothing; the order of the CreateMap calls does not
		/// matter, because AutoMapper resolves the nested maps when the configuration is built.
		/// </summary>
		private static void LibraryExportMapping(IMapperConfigurationExpression cfg)
		{
			// Inbound direction: a V1 substance record becomes the service's SubstanceDataDto.
			// CustomData is mapped from the whole record through the SubstanceCustomDataDto map
			// below. DataTypes casts each info-list entry to SubstanceInformationType, so the two
			// enums must keep matching numeric values. Language goes through LanguageConverter
			// rather than a direct copy. The Select(m => m).ToList() calls give the target its own
			// new list instead of the source list.
			cfg.CreateMap<SubstanceInformationRecordV1Dto, MeasurementService.Dto.SubstanceDataDto>()
				.ForMember(m => m.CustomData, expression => expression.MapFrom(f => f))
				.ForMember(m => m.DataTypes, expression => expression.MapFrom(f => f.EntrySubstanceInfoList.Select(m => (MeasurementService.Dto.SubstanceInformationType)m).ToList()))
				.ForMember(m => m.Language, expression => expression.MapFrom(f => MeasurementService.Converters.LanguageConverter.FromIndicatorLanguage(f.EntryLanguage)))
				.ForMember(m => m.CasList, expression => expression.MapFrom(f => f.EntrySubstanceBasicInfo.EntryCasList.Select(m => m).ToList()))
				.ForMember(m => m.Name, expression => expression.MapFrom(f => f.EntrySubstanceBasicInfo.EntryName))
				.ForMember(m => m.Notes, expression => expression.MapFrom(f => f.EntrySubstanceBasicInfo.EntryNotes))
				.ForMember(m => m.ReferenceUriList, expression => expression.MapFrom(f => f.EntrySubstanceBasicInfo.EntryReferenceUriList.Select(m => m).ToList()))
				.ForMember(m => m.RegulatoryType, expression => expression.MapFrom(f => f.EntrySubstanceBasicInfo.EntryRegulatoryType))
				.ForMember(m => m.SynonymList, expression => expression.MapFrom(f => f.EntrySubstanceBasicInfo.EntrySynonymList.Select(m => m).ToList()))
				.ForMember(m => m.GhsData, expression => expression.MapFrom(f => f.EntrySubstanceInfo.EntryGhsInfo))
				;

			// Only the custom-info content of the record is carried into the custom data object.
			cfg.CreateMap<SubstanceInformationRecordV1Dto, MeasurementService.Dto.SubstanceCustomDataDto>()
				.ForMember(m => m.Content, expression => expression.MapFrom(f => f.EntrySubstanceInfo.EntryCustomInfo))
				;

			// Flattens the nested GHS sections object into sixteen flat members of
			// SubstanceGhsDataDto. Lists are copied into new lists, and classification and
			// precautionary items are converted with the two element maps that follow.
			cfg.CreateMap<SubstanceInformationGhsInfoV1Dto, MeasurementService.Dto.SubstanceGhsDataDto>()
				.ForMember(m => m.GhsVersion, expression => expression.MapFrom(f => f.EntryGhsVersion))
				.ForMember(m => m.GhsSignalWord, expression => expression.MapFrom(f => f.EntryGhsSignalWord))
				.ForMember(m => m.GhsClassification, expression => expression.MapFrom(f => f.EntryGhsClassification.Select(m => m).ToList()))
				.ForMember(m => m.GhsPrecautionary, expression => expression.MapFrom(f => f.EntryGhsPrecautionary.Select(m => m).ToList()))
				
				.ForMember(m => m._1_Identification, expression => expression.MapFrom(f => f.EntryGhsSections._1_Identification))
				.ForMember(m => m._2_Hazards, expression => expression.MapFrom(f => f.EntryGhsSections._2_Hazards))
				.ForMember(m => m._3_Composition, expression => expression.MapFrom(f => f.EntryGhsSections._3_Composition))
				.ForMember(m => m._4_First_Aid, expression => expression.MapFrom(f => f.EntryGhsSections._4_First_Aid))
				.ForMember(m => m._5_Fire_Fighting, expression => expression.MapFrom(f => f.EntryGhsSections._5_Fire_Fighting))
				.ForMember(m => m._6_Release, expression => expression.MapFrom(f => f.EntryGhsSections._6_Release))
				.ForMember(m => m._7_Handling, expression => expression.MapFrom(f => f.EntryGhsSections._7_Handling))
				.ForMember(m => m._8_ExposureCtrl, expression => expression.MapFrom(f => f.EntryGhsSections._8_ExposureCtrl))
				.ForMember(m => m._9_Properties, expression => expression.MapFrom(f => f.EntryGhsSections._9_Properties))
				.ForMember(m => m._10_Stability, expression => expression.MapFrom(f => f.EntryGhsSections._10_Stability))
				.ForMember(m => m._11_Toxicological, expression => expression.MapFrom(f => f.EntryGhsSections._11_Toxicological))
				.ForMember(m => m._12_Ecological, expression => expression.MapFrom(f => f.EntryGhsSections._12_Ecological))
				.ForMember(m => m._13_Disposal, expression => expression.MapFrom(f => f.EntryGhsSections._13_Disposal))
				.ForMember(m => m._14_Transport, expression => expression.MapFrom(f => f.EntryGhsSections._14_Transport))
				.ForMember(m => m._15_Regulatory, expression => expression.MapFrom(f => f.EntryGhsSections._15_Regulatory))
				.ForMember(m => m._16_Other, expression => expression.MapFrom(f => f.EntryGhsSections._16_Other))
				;

			// Convention-only map, so members are paired by matching names. A renamed property on
			// either side stops being copied.
			cfg.CreateMap<SubstanceGhsClassificationV1Dto, MeasurementService.Dto.SubstanceGhsClassificationDto>();

			// Convention-only map, like the classification map above.
			cfg.CreateMap<SubstanceGhsPrecautionaryV1Dto, MeasurementService.Dto.SubstanceGhsPrecautionaryDto>();
			
			// A factory library item always exports as version 1, struct version 1 and Raman
			// spectrum type. Context, Sensor and Spectra are all built from the same
			// MeasurementData through the maps below.
			cfg.CreateMap<MeasurementService.Dto.FactoryLibraryItemDto, MeasurementV1Dto>()
				.ForMember(m => m.EntryId, expression => expression.MapFrom(f => $"201-{f.Id}"))
				.ForMember(m => m.EntryVersion, expression => expression.MapFrom(f => 1))
				.ForMember(m => m.Context, expression => expression.MapFrom(f => f.MeasurementData))
				.ForMember(m => m.EntryCompoundInfo, expression => expression.MapFrom(f => f))
				.ForMember(m => m.EntrySpectrumType, expression => expression.MapFrom(f => SpectrumTypeV1.RamanSpectrum))
				.ForMember(m => m.EntryStructVersion, expression => expression.MapFrom(f => 1))
				.ForMember(m => m.Result, expression => expression.Ignore())
				.ForMember(m => m.EntryConfigIdList, expression => expression.MapFrom(f => new List<object>()))
				.ForMember(m => m.Sensor, expression => expression.MapFrom(f => f.MeasurementData))
				.ForMember(m => m.Spectra, expression => expression.MapFrom(f => f.MeasurementData))
				;

			// Compound info is taken from the first entry of SubstanceData. An empty SubstanceData
			// therefore makes First() throw InvalidOperationException during mapping. The
			// regulatory type is exported as hex text produced by HexHelper, unlike the word form
			// used for substance records below. Category and action lists are exported empty. The
			// name, notes, reference URIs and synonyms come from GetSubstanceData rather than from
			// First().
			cfg.CreateMap<MeasurementService.Dto.FactoryLibraryItemDto, MeasurementCompoundInfoV1Dto>()
				.ForMember(m => m.EntryAggregationState, expression => expression.MapFrom(f => (AggregationState?)f.MeasurementData.AggregationState))
				.ForMember(m => m.EntryCategoryList, expression => expression.MapFrom(f => new List<string>()))
				.ForMember(m => m.EntryActionIdList, expression => expression.MapFrom(f => new List<string>()))
				.ForMember(m => m.EntryCasList, expression => expression.MapFrom(f => f.SubstanceData.First().CasList))
				.ForMember(m => m.EntryRegulatoryType, expression => expression.MapFrom(f => DorriNo.Common.Utils.HexHelper.ToHex(f.SubstanceData.First().RegulatoryType)))
				.ForMember(m => m.EntryName, expression => expression.MapFrom(f => GetSubstanceData(f).Name))
				.ForMember(m => m.EntryNotes, expression => expression.MapFrom(f => GetSubstanceData(f).Notes))
				.ForMember(m => m.EntryReferenceUriList, expression => expression.MapFrom(f => GetSubstanceData(f).ReferenceUriList))
				.ForMember(m => m.EntrySynonymList, expression => expression.MapFrom(f => GetSubstanceData(f).SynonymList))
				;

			// Each resolution field takes its own value (Cm1Resolution, NmResolution). The exposure mode is cast by
			// number, so both enums must keep matching numeric values.
			cfg.CreateMap<MeasurementService.Dto.MeasurementDataDto, MeasurementContextV1Dto>()
				.ForMember(m => m.EntryCTemp, expression => expression.MapFrom(f => (object)f.CTemp))
				.ForMember(m => m.EntryCm1Resolution, expression => expression.MapFrom(f => f.Cm1Resolution))
				.ForMember(m => m.EntryGeolocation, expression => expression.MapFrom(f => f.Geolocation))
				.ForMember(m => m.EntryInstrumentId, expression => expression.MapFrom(f => f.DeviceId))
				.ForMember(m => m.EntryKpaPressure, expression => expression.MapFrom(f => f.KpaPressure))
				.ForMember(m => m.EntryLaserWavelength, expression => expression.MapFrom(f => f.LaserWavelength))
				.ForMember(m => m.EntryLocation, expression => expression.MapFrom(f => f.Location))
				.ForMember(m => m.EntryMwLaserPower, expression => expression.MapFrom(f => f.MwLaserPower))
				.ForMember(m => m.EntryNmResolution, expression => expression.MapFrom(f => f.NmResolution))
				.ForMember(m => m.EntryNoScans, expression => expression.MapFrom(f => f.NoScans))
				.ForMember(m => m.EntryExposureMode, expression => expression.MapFrom(f => (ExposureModeV1)f.ExposureMode))
				.ForMember(m => m.EntryRHumidity, expression => expression.MapFrom(f => f.RHumidity))
				.ForMember(m => m.EntrySpectroscopist, expression => expression.MapFrom(f => f.Spectroscopist))
				.ForMember(m => m.EntryTime, expression => expression.MapFrom(f => f.Time))
				.ForMember(m => m.EntryTotScanTime, expression => expression.MapFrom(f => f.TotScanTime))
				;

			// Splits an offset timestamp into UTC and local DateTime values. LocalDateTime
			// converts to the machine's local time zone, not the zone of the offset. For example,
			// 10:00+02:00 gives 08:00 UTC, and the local value depends on the server's zone.
			cfg.CreateMap<System.DateTimeOffset, MeasurementTimeV1Dto>()
				.ForMember(m => m.EntryTimeLocal, expression => expression.MapFrom(f => f.LocalDateTime))
				.ForMember(m => m.EntryTimeUtc, expression => expression.MapFrom(f => f.UtcDateTime))
				;

			// Sensor foreground and background are exported as empty nested lists. Only the
			// session number is renamed; other members follow name matching.
			cfg.CreateMap<MeasurementService.Dto.MeasurementDataDto, SensorV1Dto>()
				.ForMember(m => m.Background, expression => expression.MapFrom(f => new List<List<string>>()))
				.ForMember(m => m.Foreground, expression => expression.MapFrom(f => new List<List<string>>()))
				.ForMember(m => m.SessionNumber, expression => expression.MapFrom(f => f.SessionNo))
				;

			// The single processed spectrum is wrapped in a one-element list. Each element is then
			// converted by the SpectrumDto map below. Foreground and background spectrum lists are
			// exported empty.
			cfg.CreateMap<MeasurementService.Dto.MeasurementDataDto, SpectraV1Dto>()
				.ForMember(m => m.Background, expression => expression.MapFrom(f => new List<SpectrumV1Dto>()))
				.ForMember(m => m.Foreground, expression => expression.MapFrom(f => new List<SpectrumV1Dto>()))
				.ForMember(m => m.ProcessedSpectrum, expression => expression.MapFrom(f => new List<MeasurementService.Dto.SpectrumDto> { f.ProcessedSpectrum }))
				.ForMember(m => m.SessionNumber, expression => expression.MapFrom(f => f.SessionNo))
				;

			// SpectrumQuality is built from the same SpectrumDto, through the convention map that
			// follows, so quality members are read by name from the spectrum itself.
			cfg.CreateMap<MeasurementService.Dto.SpectrumDto, SpectrumV1Dto>()
				.ForMember(m => m.SpectrumQuality, expression => expression.MapFrom(f => f))
				;

			cfg.CreateMap<MeasurementService.Dto.SpectrumDto, SpectrumQualityV1Dto>();

			// The record id and version are set by the caller from the library item. The struct version
			// and data type are fixed at 1, and the config id list is always empty.
			cfg.CreateMap<MeasurementService.Dto.SubstanceDataDto, SubstanceInformationRecordV1Dto>()
				.ForMember(m => m.EntryId, expression => expression.Ignore())
				.ForMember(m => m.EntryVersion, expression => expression.Ignore())
				.ForMember(m => m.EntryConfigIdList, expression => expression.MapFrom(f => new List<object>()))
				.ForMember(m => m.EntrySubstanceInfoList, expression => expression.MapFrom(f => f.DataTypes))
				.ForMember(m => m.EntryLanguage, expression => expression.MapFrom(f => f.Language))
				.ForMember(m => m.EntrySubstanceBasicInfo, expression => expression.MapFrom(f => f))
				.ForMember(m => m.EntrySubstanceInfo, expression => expression.MapFrom(f => f))
				.ForMember(m => m.EntryStructVersion, expression => expression.MapFrom(f => 1))
				.ForMember(m => m.EntryDataType, expression => expression.MapFrom(f => 1))
				;

			// The regulatory number becomes a word: UnClassified or Controlled when it equals
			// those enum values. Every other number, including values outside the enum, becomes
			// "Restricted". Spectra id and category lists are exported empty.
			cfg.CreateMap<MeasurementService.Dto.SubstanceDataDto, BasicSubstanceInformationV1Dto>()
				.ForMember(m => m.EntrySpectraIdList, expression => expression.MapFrom(f => new List<string>()))
				.ForMember(m => m.EntryCategoryList, expression => expression.MapFrom(f => new List<string>()))
				.ForMember(m => m.EntryCasList, expression => expression.MapFrom(f => f.CasList.Select(m => m).ToList()))
				.ForMember(m => m.EntryName, expression => expression.MapFrom(f => f.Name))
				.ForMember(m => m.EntryNotes, expression => expression.MapFrom(f => f.Notes))
				.ForMember(m => m.EntryReferenceUriList, expression => expression.MapFrom(f => f.ReferenceUriList.Select(m => m).ToList()))
				.ForMember(m => m.EntryRegulatoryType, expression => expression.MapFrom(f => f.RegulatoryType == (int)RegulatoryType.UnClassified ? "UnClassified" : f.RegulatoryType == (int)RegulatoryType.Controlled ? "Controlled" : "Restricted"))
				.ForMember(m => m.EntrySynonymList, expression => expression.MapFrom(f => f.SynonymList.Select(m => m).ToList()))
				;

			// Custom info is read from CustomData.Content, so CustomData must be set on the
			// source. NFPA info is exported as a new empty object.
			cfg.CreateMap<MeasurementService.Dto.SubstanceDataDto, SubstanceInformationV1Dto>()
				.ForMember(m => m.EntryCustomInfo, expression => expression.MapFrom(f => f.CustomData.Content))
				.ForMember(m => m.EntryGhsInfo, expression => expression.MapFrom(f => f.GhsData))
				.ForMember(m => m.EntryNfpaInfo, expression => expression.MapFrom(f => new object()))
				;

			// Reverses the GHS flattening. The sections object is rebuilt from the whole flat DTO
			// through the convention map below.
			cfg.CreateMap<MeasurementService.Dto.SubstanceGhsDataDto, SubstanceInformationGhsInfoV1Dto>()
				.ForMember(m => m.EntryGhsClassification, expression => expression.MapFrom(f => f.GhsClassification.Select(m => m).ToList()))
				.ForMember(m => m.EntryGhsPrecautionary, expression => expression.MapFrom(f => f.GhsPrecautionary.Select(m => m).ToList()))
				.ForMember(m => m.EntryGhsSections, expression => expression.MapFrom(f => f))
				.ForMember(m => m.EntryGhsSignalWord, expression => expression.MapFrom(f => f.GhsSignalWord))
				.ForMember(m => m.EntryGhsVersion, expression => expression.MapFrom(f => f.GhsVersion))
				;

			// Pairs the sixteen flat section members with the nested sections type by their
			// identical names. The names must stay identical on both types for sections to export.
			cfg.CreateMap<MeasurementService.Dto.SubstanceGhsDataDto, SubstanceInformationGhsSectionsV1Dto>();

			// Reverse element maps, also convention-only, so member names must match on both
			// sides.
			cfg.CreateMap<MeasurementService.Dto.SubstanceGhsClassificationDto, SubstanceGhsClassificationV1Dto>();

			cfg.CreateMap<MeasurementService.Dto.SubstanceGhsPrecautionaryDto, SubstanceGhsPrecautionaryV1Dto>();
		}
	}
}
