/*
 * Builds the AutoMapper maps that convert this service's transfer objects into database models and
 * back. On the way in, flat DTOs such as MeasurementDto and LibraryBaseDto are split into a parent
 * entity plus nested data entities. Keys, state and navigation links are left for other code to
 * fill. On the way out, nested entities and LibraryItemWithLanguage or LibraryWithExtendedInfo
 * wrappers are flattened back into DTOs. Spectrum roles and physical-unit conversions are applied
 * during mapping. Configure registers every map on one configuration expression, then hands that
 * same expression to LibraryExportMapping.
 */
using System;
using System.Linq;
using AutoMapper;
using DorriNo.Common.Types;
using DorriNo.Common.Utils;
using DorriNo.Common.Web;
using MeasurementService.Db.Data;
using MeasurementService.Db.Models;
using MeasurementService.Dto;

using ExposureMode = MeasurementService.Dto.ExposureMode;
using MeasurementType = MeasurementService.Dto.MeasurementType;
using SpectrumType = MeasurementService.Db.Data.SpectrumType;

namespace MeasurementService
{
    public partial class MapperConfig
    {
        /// <summary>
        /// Registers the maps on cfg and returns nothing. It must run while the mapper
        /// configuration is being built, before any Map call uses these type pairs. The order of
        /// CreateMap calls does not matter, because AutoMapper resolves nested maps such as
        /// Spectrum and SubstanceGhsData when mapping, not when registering.
        /// </summary>
        public static void Configure(IMapperConfigurationExpression cfg)
        {
            // The whole flat MeasurementDto is passed as the source for MeasurementData, so the
            // fields end up on the nested entity through the MeasurementDto to MeasurementData map
            // below. State and DefaultMatchLibraryItem are not taken from the DTO and keep
            // whatever the new entity starts with.
            cfg.CreateMap<MeasurementDto, Measurement>()
                .ForMember(m => m.State, o => o.Ignore())
                .ForMember(m => m.MeasurementData, o => o.MapFrom(s => s))
                .ForMember(m => m.DefaultMatchLibraryItem, o => o.Ignore())
                .IgnoreBaseModel();

            // The Spectrum map ignores Type, so each spectrum's role is set here afterwards from
            // the slot it was mapped into. Skipping this step would leave every stored spectrum
            // with its default Type.
            cfg.CreateMap<MeasurementDto, MeasurementData>()
                .ForMember(m => m.Id, o => o.Ignore())
                .AfterMap((measurementDataDto, measurementData) =>
                {
                    // Null checks let a measurement arrive without any of the three spectra; only
                    // spectra that are present get a role.
                    if (measurementData.Background != null)
                    {
                        measurementData.Background.Type = SpectrumType.Background;
                    }
                    if (measurementData.Foreground != null)
                    {
                        measurementData.Foreground.Type = SpectrumType.Foreground;
                    }
                    if (measurementData.ProcessedSpectrum != null)
                    {
                        measurementData.ProcessedSpectrum.Type = SpectrumType.ProcessedSpectrum;
                    }
                });

            // Id, IsLicensed and Type are never read from the DTO. Type comes from the AfterMap
            // steps of the MeasurementData maps, so a Spectrum mapped on its own keeps its default
            // Type.
            cfg.CreateMap<SpectrumDto, Spectrum>()
                .ForMember(m => m.Id, o => o.Ignore())
                .ForMember(m => m.IsLicensed, o => o.Ignore())
                .ForMember(m => m.Type, o => o.Ignore());

            cfg.CreateMap<SubstanceDataDto, SubstanceData>()
                .ForMember(m => m.Id, o => o.Ignore());

            // The same SubstanceDataDto source also fills the language-specific entity, so one DTO
            // supplies both the language-neutral and the per-language substance rows.
            cfg.CreateMap<SubstanceDataDto, SubstanceLanguageSpecificData>()
                .ForMember(m => m.Id, o => o.Ignore());

            cfg.CreateMap<SubstanceGhsClassificationDto, SubstanceGhsClassification>()
                .ForMember(m => m.Id, o => o.Ignore());

            cfg.CreateMap<SubstanceGhsPrecautionaryDto, SubstanceGhsPrecautionary>()
                .ForMember(m => m.Id, o => o.Ignore());

            // The owning row's key and navigation are left unset, so the link to
            // SubstanceLanguageSpecificData must come from the parent or from persistence code.
            cfg.CreateMap<SubstanceGhsDataDto, SubstanceGhsData>()
                .ForMember(m => m.SubstanceLanguageSpecificDataId, o => o.Ignore())
                .ForMember(m => m.SubstanceLanguageSpecificData, o => o.Ignore());

            cfg.CreateMap<SubstanceCustomDataDto, SubstanceCustomData>()
                .ForMember(m => m.SubstanceLanguageSpecificDataId, o => o.Ignore())
                .ForMember(m => m.SubstanceLanguageSpecificData, o => o.Ignore());

            // MeasurementId, MeasurementVersion and the Measurement navigation are not in the DTO.
            // A result mapped here is not attached to a measurement until the caller sets them.
            cfg.CreateMap<MeasurementResultDto, MeasurementResult>()
                .ForMember(m => m.MeasurementId, o => o.Ignore())
                .ForMember(m => m.MeasurementVersion, o => o.Ignore())
                .ForMember(m => m.Measurement, o => o.Ignore());

            cfg.CreateMap<CalibrateDto, Calibrate>()
                .ForMember(m => m.MeasurementId, o => o.Ignore())
                .ForMember(m => m.MeasurementVersion, o => o.Ignore())
                .ForMember(m => m.MeasurementResult, o => o.Ignore());

            // LibraryItem is built from the same match DTO through the next map. The match
            // therefore carries a LibraryItem that holds only its key fields.
            cfg.CreateMap<MeasurementResultMatchDto, MeasurementResultMatch>()
                .ForMember(m => m.Id, o => o.Ignore())
                .ForMember(m => m.LibraryItem, o => o.MapFrom(s => s));

            // Only Id (from LibraryItemId), LibraryId and LibraryVersion are copied, and
            // everything else is ignored. The resulting LibraryItem identifies an existing item
            // but holds none of its content.
            cfg.CreateMap<MeasurementResultMatchDto, LibraryItem>()
                .ForMember(m => m.Library, o => o.Ignore())
                .ForMember(m => m.MeasurementData, o => o.Ignore())
                .ForMember(m => m.SubstanceData, o => o.Ignore())
                .ForMember(m => m.SubstanceLanguageSpecificData, o => o.Ignore())
                .ForMember(m => m.Tag, o => o.Ignore())
                .ForMember(m => m.State, o => o.Ignore())
                .ForMember(m => m.Categories, o => o.Ignore())
                .ForMember(m => m.IsLicensed, o => o.Ignore())
                .ForMember(m => m.LibraryId, o => o.MapFrom(s => s.LibraryId))
                .ForMember(m => m.LibraryVersion, o => o.MapFrom(s => s.LibraryVersion))
                .ForMember(m => m.Id, o => o.MapFrom(s => s.LibraryItemId))
                .IgnoreBaseModel();

            // SubstanceLanguageSpecificData is produced by ResolveSubstanceLanguageSpecificData
            // rather than by convention. Library, State and Categories are left for other code.
            cfg.CreateMap<LibraryItemDto, LibraryItem>()
                .ForMember(m => m.SubstanceLanguageSpecificData, o => o.MapFrom(ResolveSubstanceLanguageSpecificData))
                .ForMember(m => m.Library, o => o.Ignore())
                .ForMember(m => m.State, o => o.Ignore())
                .ForMember(m => m.Categories, o => o.Ignore())
                .IgnoreBaseModel();

            // Same spectrum-role step as for MeasurementDto, applied when MeasurementDataDto is
            // mapped directly. Both blocks must stay in step if a spectrum slot is added.
            cfg.CreateMap<MeasurementDataDto, MeasurementData>()
                .ForMember(m => m.Id, o => o.Ignore())
                .AfterMap((measurementDataDto, measurementData) =>
                {
                    if (measurementData.Background != null)
                    {
                        measurementData.Background.Type = SpectrumType.Background;
                    }
                    if (measurementData.Foreground != null)
                    {
                        measurementData.Foreground.Type = SpectrumType.Foreground;
                    }
                    if (measurementData.ProcessedSpectrum != null)
                    {
                        measurementData.ProcessedSpectrum.Type = SpectrumType.ProcessedSpectrum;
                    }
                });

            // Summary fields are lifted out of the nested MeasurementData. The mapping expressions
            // are evaluated with AutoMapper's null checks, so a missing ProcessedSpectrum gives a
            // default SignalStrength instead of an exception.
            cfg.CreateMap<Measurement, MeasurementInfoDto>()
                .ForMember(m => m.SessionNo, o => o.MapFrom(s => s.MeasurementData.SessionNo))
                .ForMember(m => m.Geolocation, o => o.MapFrom(s => s.MeasurementData.Geolocation))
                .ForMember(m => m.DeviceId, o => o.MapFrom(s => s.MeasurementData.DeviceId))
                .ForMember(m => m.DeviceSerialNumber, o => o.MapFrom(s => s.MeasurementData.DeviceSerialNumber))
                .ForMember(m => m.Location, o => o.MapFrom(s => s.MeasurementData.Location))
                .ForMember(m => m.MeasurementType, o => o.MapFrom(s => s.MeasurementData.MeasurementType))
                .ForMember(m => m.Spectroscopist, o => o.MapFrom(s => s.MeasurementData.Spectroscopist))
                .ForMember(m => m.SignalStrength, o => o.MapFrom(s => s.MeasurementData.ProcessedSpectrum.SignalStrength))
                .ForMember(m => m.Time, o => o.MapFrom(s => s.MeasurementData.Time));

            // Reverses the nesting done for MeasurementDto to Measurement. AutoMapper does not
            // copy MeasurementData.X into a top-level X by name. Any field added to both types
            // needs its own line here, or it will not be returned.
            cfg.CreateMap<Measurement, MeasurementDto>()
                .ForMember(m => m.SessionNo, o => o.MapFrom(s => s.MeasurementData.SessionNo))
                .ForMember(m => m.AggregationState, o => o.MapFrom(s => s.MeasurementData.AggregationState))
                .ForMember(m => m.Notes, o => o.MapFrom(s => s.MeasurementData.Notes))
                .ForMember(m => m.Background, o => o.MapFrom(s => s.MeasurementData.Background))
                .ForMember(m => m.CTemp, o => o.MapFrom(s => s.MeasurementData.CTemp))
                .ForMember(m => m.Cm1Resolution, o => o.MapFrom(s => s.MeasurementData.Cm1Resolution))
                .ForMember(m => m.ExposureMode, o => o.MapFrom(s => s.MeasurementData.ExposureMode))
                .ForMember(m => m.Foreground, o => o.MapFrom(s => s.MeasurementData.Foreground))
                .ForMember(m => m.Geolocation, o => o.MapFrom(s => s.MeasurementData.Geolocation))
                .ForMember(m => m.DeviceId, o => o.MapFrom(s => s.MeasurementData.DeviceId))
                .ForMember(m => m.DeviceSerialNumber, o => o.MapFrom(s => s.MeasurementData.DeviceSerialNumber))
                .ForMember(m => m.KpaPressure, o => o.MapFrom(s => s.MeasurementData.KpaPressure))
                .ForMember(m => m.LaserWavelength, o => o.MapFrom(s => s.MeasurementData.LaserWavelength))
                .ForMember(m => m.Location, o => o.MapFrom(s => s.MeasurementData.Location))
                .ForMember(m => m.MeasurementType, o => o.MapFrom(s => s.MeasurementData.MeasurementType))
                .ForMember(m => m.MwLaserPower, o => o.MapFrom(s => s.MeasurementData.MwLaserPower))
                .ForMember(m => m.NmResolution, o => o.MapFrom(s => s.MeasurementData.NmResolution))
                .ForMember(m => m.NoScans, o => o.MapFrom(s => s.MeasurementData.NoScans))
                .ForMember(m => m.ProcessedSpectrum, o => o.MapFrom(s => s.MeasurementData.ProcessedSpectrum))
                .ForMember(m => m.RHumidity, o => o.MapFrom(s => s.MeasurementData.RHumidity))
                .ForMember(m => m.Spectroscopist, o => o.MapFrom(s => s.MeasurementData.Spectroscopist))
                .ForMember(m => m.Time, o => o.MapFrom(s => s.MeasurementData.Time))
                .ForMember(m => m.TotScanTime, o => o.MapFrom(s => s.MeasurementData.TotScanTime))
                .ForMember(m => m.NistPolynomial, o => o.MapFrom(s => s.MeasurementData.NistPolynomial))
                .ForMember(m => m.XnmPolynomial, o => o.MapFrom(s => s.MeasurementData.XnmPolynomial));

            // These three maps rely on matching member names only.
            cfg.CreateMap<MeasurementResult, MeasurementResultDto>();
            cfg.CreateMap<Calibrate, CalibrateDto>();
            cfg.CreateMap<MeasurementResultMatch, MeasurementResultMatchWithLibraryItemDto>();

            // LibraryId and LibraryVersion are read through the LibraryItem navigation.
            // ReferenceSpectrum is left unset by the mapper.
            cfg.CreateMap<MeasurementResultMatch, MeasurementResultMatchDto>()
                .ForMember(m => m.LibraryId, o => o.MapFrom(s => s.LibraryItem.LibraryId))
                .ForMember(m => m.LibraryVersion, o => o.MapFrom(s => s.LibraryItem.LibraryVersion))
                .ForMember(m => m.ReferenceSpectrum, o => o.Ignore());

            // Language-specific fields come from the first SubstanceLanguageSpecificData entry, so
            // the result depends on the order of that collection. When the collection is empty,
            // FirstOrDefault yields null and those fields take their defaults.
            cfg.CreateMap<LibraryItem, SubstanceDataDto>()
                .ForMember(m => m.DataTypes, o => o.MapFrom(s => s.SubstanceData.DataTypes))
                .ForMember(m => m.RegulatoryType, o => o.MapFrom(s => s.SubstanceData.RegulatoryType))
                .ForMember(m => m.CasList, o => o.MapFrom(s => s.SubstanceData.CasList))
                .ForMember(m => m.CustomData, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.FirstOrDefault().CustomData))
                .ForMember(m => m.GhsData, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.FirstOrDefault().GhsData))
                .ForMember(m => m.Language, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.FirstOrDefault().Language))
                .ForMember(m => m.Name, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.FirstOrDefault().Name))
                .ForMember(m => m.Notes, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.FirstOrDefault().Notes))
                .ForMember(m => m.ReferenceUriList, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.FirstOrDefault().ReferenceUriList))
                .ForMember(m => m.SynonymList, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.FirstOrDefault().SynonymList));

            // Convention-only maps for the nested GHS and custom-data parts used by the substance
            // maps above and below.
            cfg.CreateMap<SubstanceGhsClassification, SubstanceGhsClassificationDto>();
            cfg.CreateMap<SubstanceGhsPrecautionary, SubstanceGhsPrecautionaryDto>();
            cfg.CreateMap<SubstanceGhsData, SubstanceGhsDataDto>();
            cfg.CreateMap<SubstanceCustomData, SubstanceCustomDataDto>();

            // Data, PeakAmplitudes and PeakPositions are not filled from the entity, so callers
            // that need them must set them after mapping.
            cfg.CreateMap<Spectrum, SpectrumDto>()
                .ForMember(m => m.Data, o => o.Ignore())
                .ForMember(m => m.PeakAmplitudes, o => o.Ignore())
                .ForMember(m => m.PeakPositions, o => o.Ignore());

            // IncludeBase brings in the SpectrumDto member settings, including its three ignores.
            // This map adds RawData, which is also left unset.
            cfg.CreateMap<Spectrum, SensorSpectrumDto>()
                .IncludeBase<Spectrum, SpectrumDto>()
                .ForMember(m => m.RawData, o => o.Ignore());

            // Data is mapped from the whole DTO through the LibraryBaseDto to LibraryData map.
            // LanguageSpecificData comes from ResolveLibraryLanguageSpecificData. Id, Version,
            // State, CheckedOutTo and LibraryItems are never taken from input.
            cfg.CreateMap<LibraryBaseDto, Library>()
                .ForMember(m => m.Id, o => o.Ignore())
                .ForMember(m => m.Version, o => o.Ignore())
                .ForMember(m => m.State, o => o.Ignore())
                .ForMember(m => m.CheckedOutTo, o => o.Ignore())
                .ForMember(m => m.LibraryItems, o => o.Ignore())
                .ForMember(m => m.Data, o => o.MapFrom(s => s))
                .ForMember(m => m.LanguageSpecificData, o => o.MapFrom(ResolveLibraryLanguageSpecificData))
                .IgnoreBaseModel();

            // LibraryData's Type is ignored and so is not set from the DTO.
            cfg.CreateMap<LibraryBaseDto, LibraryData>()
                .ForMember(m => m.Id, o => o.Ignore())
                .ForMember(m => m.Type, o => o.Ignore());

            cfg.CreateMap<LibraryBaseDto, LibraryLanguageSpecificData>()
                .ForMember(m => m.Id, o => o.Ignore());

            // Values are drawn from the three parts of the wrapper: the item, its substance data
            // and the chosen language's data. Quality is the processed spectrum's SignalStrength.
            // Include makes a SpecStoreItemInfoDto mapped from this source reuse these member
            // rules as well.
            cfg.CreateMap<LibraryItemWithLanguage, LibraryItemInfoDto>()
                .ForMember(m => m.Id, o => o.MapFrom(s => s.LibraryItem.Id))
                .ForMember(m => m.Tag, o => o.MapFrom(s => s.LibraryItem.Tag))
                .ForMember(m => m.CasList, o => o.MapFrom(s => s.SubstanceData.CasList))
                .ForMember(m => m.Name, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.Name))
                .ForMember(m => m.Quality, o => o.MapFrom(s => s.MeasurementData.ProcessedSpectrum.SignalStrength))
                .ForMember(m => m.RegulatoryType, o => o.MapFrom(s => s.SubstanceData.RegulatoryType))
                .ForMember(m => m.DataTypes, o => o.MapFrom(s => s.SubstanceData.DataTypes))
                .Include<LibraryItemWithLanguage, SpecStoreItemInfoDto>();

            // Cost is the constant 1 for every item. The other members come from the included base
            // map above.
            cfg.CreateMap<LibraryItemWithLanguage, SpecStoreItemInfoDto>()
                .ForMember(m => m.Cost, o => o.MapFrom(s => 1));

            // Keys and Tag come from the wrapped LibraryItem. SubstanceData is mapped from the
            // whole wrapper through the LibraryItemWithLanguage to SubstanceDataDto map, which
            // uses the language already picked for the wrapper.
            cfg.CreateMap<LibraryItemWithLanguage, LibraryItemDto>()
                .ForMember(m => m.Id, o => o.MapFrom(s => s.LibraryItem.Id))
                .ForMember(m => m.LibraryId, o => o.MapFrom(s => s.LibraryItem.LibraryId))
                .ForMember(m => m.LibraryVersion, o => o.MapFrom(s => s.LibraryItem.LibraryVersion))
                .ForMember(m => m.Tag, o => o.MapFrom(s => s.LibraryItem.Tag))
                .ForMember(m => m.SubstanceData, o => o.MapFrom(s => s))
                .ForMember(m => m.IsLicensed, o => o.MapFrom(s => s.LibraryItem.IsLicensed));

            // Unlike the LibraryItem to SubstanceDataDto map, this one reads one specific language
            // entry instead of the first in a collection.
            cfg.CreateMap<LibraryItemWithLanguage, SubstanceDataDto>()
                .ForMember(m => m.Language, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.Language))
                .ForMember(m => m.CasList, o => o.MapFrom(s => s.SubstanceData.CasList))
                .ForMember(m => m.CustomData, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.CustomData))
                .ForMember(m => m.DataTypes, o => o.MapFrom(s => s.SubstanceData.DataTypes))
                .ForMember(m => m.GhsData, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.GhsData))
                .ForMember(m => m.Notes, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.Notes))
                .ForMember(m => m.Name, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.Name))
                .ForMember(m => m.ReferenceUriList, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.ReferenceUriList))
                .ForMember(m => m.RegulatoryType, o => o.MapFrom(s => s.SubstanceData.RegulatoryType))
                .ForMember(m => m.SynonymList, o => o.MapFrom(s => s.SubstanceLanguageSpecificData.SynonymList));

            // SubstanceData is mapped from the whole item through the LibraryItem to
            // SubstanceDataDto map. That map uses the first language entry.
            cfg.CreateMap<LibraryItem, LibraryItemDto>()
                .ForMember(m => m.SubstanceData, o => o.MapFrom(s => s));

            cfg.CreateMap<MeasurementData, MeasurementDataDto>();

            // Versions is ignored and so is not filled from the entity. Title, Description and
            // Language come from the wrapper's LanguageSpecificData.
            cfg.CreateMap<LibraryWithExtendedInfo, LibraryWithExtendedInfoDto>()
                .ForMember(m => m.Id, o => o.MapFrom(s => s.Library.Id))
                .ForMember(m => m.Version, o => o.MapFrom(s => s.Library.Version))
                .ForMember(m => m.Versions, o => o.Ignore())
                .ForMember(m => m.DefaultLanguage, o => o.MapFrom(s => s.Library.Data.DefaultLanguage))
                .ForMember(m => m.DataTypes, o => o.MapFrom(s => s.Library.Data.DataTypes))
                .ForMember(m => m.Title, o => o.MapFrom(s => s.LanguageSpecificData.Title))
                .ForMember(m => m.Description, o => o.MapFrom(s => s.LanguageSpecificData.Description))
                .ForMember(m => m.Language, o => o.MapFrom(s => s.LanguageSpecificData.Language));

            // SubstanceData takes the first element of the DTO's SubstanceData list, so an empty
            // list gives a null source for it. The same list is also mapped as a whole into
            // SubstanceLanguageSpecificData. Each category id becomes a new Category with only Id
            // set. For example, ids 3 and 7 give two Category objects whose other members keep
            // their defaults.
            cfg.CreateMap<FactoryLibraryItemDto, LibraryItem>()
                .ForMember(m => m.Library, o => o.Ignore())
                .ForMember(m => m.State, o => o.Ignore())
                .ForMember(m => m.Tag, o => o.Ignore())
                .ForMember(m => m.SubstanceData, o => o.MapFrom(s => s.SubstanceData.FirstOrDefault()))
                .ForMember(m => m.SubstanceLanguageSpecificData, o => o.MapFrom(s => s.SubstanceData))
                .ForMember(m => m.Categories, o => o.MapFrom(s => s.CategoryIds.Select(id => new Category { Id = id }).ToList()))
                .IgnoreBaseModel();

            // Category objects shrink back to their ids. SubstanceDataResolver builds the
            // substance list. DefaultLanguage is ignored and so is not filled from the entity.
            cfg.CreateMap<LibraryItem, FactoryLibraryItemDto>()
                .ForMember(m => m.CategoryIds, o => o.MapFrom(s => s.Categories.Select(c => c.Id).ToList()))
                .ForMember(m => m.SubstanceData, o => o.MapFrom(SubstanceDataResolver))
                .ForMember(m => m.DefaultLanguage, o => o.Ignore());

            cfg.CreateMap<CategoryWithCount, CategoryDto>();

            // Quantities are stored as plain numbers in fixed units: millimetres for capture and
            // pixel sizes, base units for positions and offsets, milliamps for current and
            // kilovolts for potential. The null-conditional operator makes a missing DTO quantity
            // map to null instead of throwing.
            cfg.CreateMap<ImageCaptureDto, ImageCapture>()
                .ForMember(m => m.State, o => o.Ignore())
                .ForMember(m => m.CaptureHeightMillimetres, o => o.MapFrom((s, d) => s.CaptureHeight?.In(Distance.EUnit.Milli)))
                .ForMember(m => m.LeftMetres, o => o.MapFrom((s, d) => s.Left?.In(Distance.EUnit.Base)))
                .ForMember(m => m.LeftOffsetMetres, o => o.MapFrom((s, d) => s.LeftOffset?.In(Distance.EUnit.Base)))
                .ForMember(m => m.TopMetres, o => o.MapFrom((s, d) => s.Top?.In(Distance.EUnit.Base)))
                .ForMember(m => m.TopOffsetMetres, o => o.MapFrom((s, d) => s.TopOffset?.In(Distance.EUnit.Base)))
                .ForMember(m => m.CaptureWidthMillimetres, o => o.MapFrom((s, d) => s.CaptureWidth?.In(Distance.EUnit.Milli)))
                .ForMember(m => m.CurrentMilliamps, o => o.MapFrom((s, d) => s.Current?.In(Current.EUnit.Milli)))
                .ForMember(m => m.PotentialKilovolts, o => o.MapFrom((s, d) => s.Potential?.In(Potential.EUnit.Kilo)))
                .ForMember(m => m.PixelHeightMillimetres, o => o.MapFrom((s, d) => s.PixelHeight?.In(Distance.EUnit.Milli)))
                .ForMember(m => m.PixelWidthMillimetres, o => o.MapFrom((s, d) => s.PixelWidth?.In(Distance.EUnit.Milli)))
                .IgnoreBaseModel();

            // Each stored number is wrapped back with the unit it was saved in, so the unit here
            // must match the one in the inbound map. Using Base here for a value stored in Milli
            // would scale it by a thousand.
            cfg.CreateMap<ImageCapture, ImageCaptureDto>()
                .ForMember(m => m.CaptureHeight, o => o.MapFrom(s => s.CaptureHeightMillimetres.As(Distance.EUnit.Milli)))
                .ForMember(m => m.Left, o => o.MapFrom(s => s.LeftMetres.As(Distance.EUnit.Base)))
                .ForMember(m => m.LeftOffset, o => o.MapFrom(s => s.LeftOffsetMetres.As(Distance.EUnit.Base)))
                .ForMember(m => m.Top, o => o.MapFrom(s => s.TopMetres.As(Distance.EUnit.Base)))
                .ForMember(m => m.TopOffset, o => o.MapFrom(s => s.TopOffsetMetres.As(Distance.EUnit.Base)))
                .ForMember(m => m.CaptureWidth, o => o.MapFrom(s => s.CaptureWidthMillimetres.As(Distance.EUnit.Milli)))
                .ForMember(m => m.Current, o => o.MapFrom(s => s.CurrentMilliamps.As(Current.EUnit.Milli)))
                .ForMember(m => m.Potential, o => o.MapFrom(s => s.PotentialKilovolts.As(Potential.EUnit.Kilo)))
                .ForMember(m => m.PixelHeight, o => o.MapFrom(s => s.PixelHeightMillimetres.As(Distance.EUnit.Milli)))
                .ForMember(m => m.PixelWidth, o => o.MapFrom(s => s.PixelWidthMillimetres.As(Distance.EUnit.Milli)));

            // NotesAsText is the Notes field passed through HtmlAsText, while other members follow
            // name matching.
            cfg.CreateMap<ImageCapture, ImageCaptureInfoDto>()
                .ForMember(m => m.NotesAsText, o => o.MapFrom(s => HtmlAsText(s.Notes)));

            // Runs last on the same cfg, so the export maps share this configuration with all the
            // maps above.
            LibraryExportMapping(cfg);
        }
    }
}
