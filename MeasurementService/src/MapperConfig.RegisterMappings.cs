/*
 * Builds an AutoMapper configuration that converts between stored entities, service DTOs and
 * measurement DTOs. Factories and library items map in both directions, and category lists turn
 * into id lists and back. A substance information record is flattened into substance data, and its
 * GHS data and custom data are filled by their own maps. A factory library item becomes a
 * measurement record. Its compound info and measurement context come from further maps in this
 * same configuration, so those maps have to be registered together.
 */
using AutoMapper;
using DorriNo.Common.Utils;
using MeasurementService.Converters;
using MeasurementService.Db.Data;
using MeasurementService.Dto;
using NorviVia.Dto.Measurement;
using System;
using System.Linq;

namespace MeasurementService
{
    public partial class MapperConfig
    {
        /// <summary>
        /// Each call returns a new configuration, and every map lives inside the single lambda
        /// below.
        /// </summary>
        public static MapperConfiguration RegisterMappings()
        {
            // AutoMapper runs this lambda while it builds the configuration. Members not named in
            // a ForMember call are matched by name, so each ForMember only renames, reshapes,
            // fixes or ignores a member.
            return new MapperConfiguration(
                cfg =>
                {
                    // Only ValidationCondition is spelled out here. The other Factory members are
                    // copied by matching name.
                    cfg.CreateMap<Factory, FactoryDto>()
                        .ForMember(dest => dest.ValidationCondition, o => o.MapFrom(s => s.ValidationCondition));

                    // The reverse direction is written with Dto.Factory as its destination.
                    cfg.CreateMap<FactoryDto, Dto.Factory>()
                        .ForMember(dest => dest.ValidationCondition, o => o.MapFrom(s => s.ValidationCondition));

                    // Each category id becomes a new Category holding only that Id, so CategoryIds
                    // [3, 7] gives two Category objects with Id 3 and Id 7 and every other field
                    // at its default.
                    cfg.CreateMap<FactoryLibraryItemDto, LibraryItem>()
                        .ForMember(dest => dest.Categories, o => o.MapFrom(s => s.CategoryIds.Select(c => new Category { Id = c })));

                    // This map undoes the one above by keeping only each category's Id.
                    cfg.CreateMap<LibraryItem, FactoryLibraryItemDto>()
                        .ForMember(dest => dest.CategoryIds, o => o.MapFrom(s => s.Categories.Select(c => c.Id)));

                    // CustomData takes the whole record, so it is filled by the
                    // SubstanceCustomDataDto map further down. Language goes through
                    // LanguageConverter. The name, CAS, notes, URI, regulatory and synonym fields
                    // are lifted out of EntrySubstanceBasicInfo. GhsData uses the GHS map that
                    // follows.
                    cfg.CreateMap<SubstanceInformationRecordV1Dto, SubstanceDataDto>()
                        .ForMember(dest => dest.CustomData, o => o.MapFrom(s => s))
                        .ForMember(dest => dest.EntrySubstanceInfoList, o => o.MapFrom(s => s.EntrySubstanceInfoList))
                        .ForMember(dest => dest.Language, o => o.MapFrom(s => LanguageConverter.FromIndicatorLanguage(s.EntryLanguage)))
                        .ForMember(dest => dest.CasList, o => o.MapFrom(s => s.EntrySubstanceBasicInfo.EntryCasList))
                        .ForMember(dest => dest.Name, o => o.MapFrom(s => s.EntrySubstanceBasicInfo.EntryName))
                        .ForMember(dest => dest.Notes, o => o.MapFrom(s => s.EntrySubstanceBasicInfo.EntryNotes))
                        .ForMember(dest => dest.ReferenceUriList, o => o.MapFrom(s => s.EntrySubstanceBasicInfo.EntryReferenceUriList))
                        .ForMember(dest => dest.RegulatoryType, o => o.MapFrom(s => s.EntrySubstanceBasicInfo.EntryRegulatoryType))
                        .ForMember(dest => dest.SynonymList, o => o.MapFrom(s => s.EntrySubstanceBasicInfo.EntrySynonymList))
                        .ForMember(dest => dest.GhsData, o => o.MapFrom(s => s.EntrySubstanceInfo.EntryGhsInfo));

                    // Drops the Entry/EntryGhs prefixes. The sixteen numbered GHS sections map one
                    // to one onto Section1 through Section16.
                    cfg.CreateMap<SubstanceInformationGhsInfoV1Dto, SubstanceGhsDataDto>()
                        .ForMember(dest => dest.Version, o => o.MapFrom(s => s.EntryGhsVersion))
                        .ForMember(dest => dest.SignalWord, o => o.MapFrom(s => s.EntryGhsSignalWord))
                        .ForMember(dest => dest.Classification, o => o.MapFrom(s => s.EntryGhsClassification))
                        .ForMember(dest => dest.Precautionary, o => o.MapFrom(s => s.EntryGhsPrecautionary))
                        .ForMember(dest => dest.Section1, o => o.MapFrom(s => s.EntryGhsSections._1_Identification))
                        .ForMember(dest => dest.Section2, o => o.MapFrom(s => s.EntryGhsSections._2_Hazards))
                        .ForMember(dest => dest.Section3, o => o.MapFrom(s => s.EntryGhsSections._3_Composition))
                        .ForMember(dest => dest.Section4, o => o.MapFrom(s => s.EntryGhsSections._4_First_Aid))
                        .ForMember(dest => dest.Section5, o => o.MapFrom(s => s.EntryGhsSections._5_Fire_Fighting))
                        .ForMember(dest => dest.Section6, o => o.MapFrom(s => s.EntryGhsSections._6_Release))
                        .ForMember(dest => dest.Section7, o => o.MapFrom(s => s.EntryGhsSections._7_Handling))
                        .ForMember(dest => dest.Section8, o => o.MapFrom(s => s.EntryGhsSections._8_ExposureCtrl))
                        .ForMember(dest => dest.Section9, o => o.MapFrom(s => s.EntryGhsSections._9_Properties))
                        .ForMember(dest => dest.Section10, o => o.MapFrom(s => s.EntryGhsSections._10_Stability))
                        .ForMember(dest => dest.Section11, o => o.MapFrom(s => s.EntryGhsSections._11_Toxicological))
                        .ForMember(dest => dest.Section12, o => o.MapFrom(s => s.EntryGhsSections._12_Ecological))
                        .ForMember(dest => dest.Section13, o => o.MapFrom(s => s.EntryGhsSections._13_Disposal))
                        .ForMember(dest => dest.Section14, o => o.MapFrom(s => s.EntryGhsSections._14_Transport))
                        .ForMember(dest => dest.Section15, o => o.MapFrom(s => s.EntryGhsSections._15_Regulatory))
                        .ForMember(dest => dest.Section16, o => o.MapFrom(s => s.EntryGhsSections._16_Other));

                    // Keeps only EntrySubstanceInfo.EntryCustomInfo from the record.
                    cfg.CreateMap<SubstanceInformationRecordV1Dto, SubstanceCustomDataDto>()
                        .ForMember(dest => dest.CustomData, o => o.MapFrom(s => s.EntrySubstanceInfo.EntryCustomInfo));

                    // The Id gets a "201-" prefix, so item 42 becomes "201-42". MeasurementData
                    // feeds the context, sensor and spectra. CompoundInfo takes the whole item
                    // through the compound info map below. SpectrumType and RoiType are fixed at
                    // 1. MeasurementResult and ChannelDataVisibilityIds are ignored and keep
                    // whatever the destination starts with.
                    cfg.CreateMap<FactoryLibraryItemDto, MeasurementV1Dto>()
                        .ForMember(dest => dest.Id, o => o.MapFrom(s => $"201-{s.Id}"))
                        .ForMember(dest => dest.TimeStampBlock, o => o.MapFrom(s => s.LibraryVersion))
                        .ForMember(dest => dest.MeasurementContext, o => o.MapFrom(s => s.MeasurementData))
                        .ForMember(dest => dest.CompoundInfo, o => o.MapFrom(s => s))
                        .ForMember(dest => dest.SpectrumType, o => o.MapFrom(s => 1))
                        .ForMember(dest => dest.RoiType, o => o.MapFrom(s => 1))
                        .ForMember(dest => dest.MeasurementResult, o => o.Ignore())
                        .ForMember(dest => dest.ChannelDataVisibilityIds, o => o.Ignore())
                        .ForMember(dest => dest.Sensor, o => o.MapFrom(s => s.MeasurementData))
                        .ForMember(dest => dest.Spectra, o => o.MapFrom(s => s.MeasurementData));

                    // CategoryIdFromIndicator is a one-element array with a "101-" prefix, so item
                    // 42 gives ["101-42"]. CasList and RegulatoryType read the first SubstanceData
                    // entry, and RegulatoryType is turned into hex by HexHelper; an empty
                    // SubstanceData makes First fail during mapping. Name, notes, URIs and
                    // synonyms come from the entry that GetSubstanceData returns.
                    cfg.CreateMap<FactoryLibraryItemDto, MeasurementCompoundInfoV1Dto>()
                        .ForMember(dest => dest.AggregationState, o => o.MapFrom(s => s.MeasurementData.AggregationState))
                        .ForMember(dest => dest.CategoryIds, o => o.MapFrom(s => s.CategoryIds))
                        .ForMember(dest => dest.CategoryIdFromIndicator, o => o.MapFrom(s => new[]{ string.Format("101-{0}", s.Id) }))
                        .ForMember(dest => dest.CasList, o => o.MapFrom(s => s.SubstanceData.First().CasList))
                        .ForMember(dest => dest.RegulatoryType, o => o.MapFrom(s => HexHelper.ToHex(s.SubstanceData.First().RegulatoryType)))
                        .ForMember(dest => dest.SubstanceName, o => o.MapFrom(s => GetSubstanceData(s).Name))
                        .ForMember(dest => dest.Notes, o => o.MapFrom(s => GetSubstanceData(s).Notes))
                        .ForMember(dest => dest.ReferenceUriList, o => o.MapFrom(s => GetSubstanceData(s).ReferenceUriList))
                        .ForMember(dest => dest.SynonymList, o => o.MapFrom(s => GetSubstanceData(s).SynonymList));

                    // IRSensorTemp is left unmapped. DeviceId is copied into both DeviceId and
                    // WatchDeviceId, and the remaining fields are copied one to one.
                    cfg.CreateMap<MeasurementDataDto, MeasurementContextV1Dto>()
                        .ForMember(dest => dest.IRSensorTemp, o => o.Ignore())
                        .ForMember(dest => dest.Cm1Resolution, o => o.MapFrom(s => s.Cm1Resolution))
                        .ForMember(dest => dest.DeviceId, o => o.MapFrom(s => s.DeviceId))
                        .ForMember(dest => dest.WatchDeviceId, o => o.MapFrom(s => s.DeviceId))
                        .ForMember(dest => dest.KpaPressure, o => o.MapFrom(s => s.KpaPressure))
                        .ForMember(dest => dest.LaserWavelength, o => o.MapFrom(s => s.LaserWavelength))
                        .ForMember(dest => dest.Location, o => o.MapFrom(s => s.Location))
                        .ForMember(dest => dest.MwLaserPower, o => o.MapFrom(s => s.MwLaserPower))
                        .ForMember(dest => dest.NmResolution, o => o.MapFrom(s => s.NmResolution))
                        .ForMember(dest => dest.NoScans, o => o.MapFrom(s => s.NoScans));
                });
        }
    }
}
