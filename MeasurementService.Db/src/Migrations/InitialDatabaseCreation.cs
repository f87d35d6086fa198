using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;

namespace MeasurementService.Db.Migrations
{
    public sealed partial class InitialDatabaseCreation : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Creates the whole Measurement schema in one step. String keys are capped at 128
        /// characters, and every column that refers to such a key uses the same type and length,
        /// because SQL Server requires a foreign key to match the key it references.
        /// </summary>
        public override void Up()
        {
            // A category is keyed by its Id alone, with no version, so items of any library
            // version can link to the same category row through LibraryItemCategories.
            CreateTable(
                "Measurement.Categories",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 128),
                        Version = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            // Keyed by (Id, Version), so several versions of one library can be stored side by
            // side, and anything pointing at a library must carry both parts. Data_Id is required
            // and does not cascade: a LibraryDatas row cannot be deleted while a library version
            // refers to it. Its index is not unique, so several versions may share one such row.
            CreateTable(
                "Measurement.Libraries",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 128),
                        Version = c.Int(nullable: false),
                        Data_Id = c.Int(nullable: false),
                        CreatedBy = c.String(),
                        ImportedAt = c.DateTime(nullable: false),
                        ImportType = c.String(),
                        LastModified = c.DateTime(),
                        Name = c.String(),
                        ItemCount = c.Int(),
                    })
                .PrimaryKey(t => new { t.Id, t.Version })
                .ForeignKey("Measurement.LibraryDatas", t => t.Data_Id)
                .Index(t => t.Data_Id);
            
            CreateTable(
                "Measurement.LibraryDatas",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ApplicationDomain_Id = c.Int(nullable: false),
                        CreatedBy = c.String(),
                        AccessLock = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "Measurement.LibraryLanguageSpecificDatas",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        Author = c.String(),
                        Comment = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            // An item is identified within one library version, so the same item Id may appear
            // again in another library or version. Deleting a library version cascades to its
            // items and, through the link tables below, to their category and language links.
            // MeasurementData_Id and SubstanceData_Id are optional and do not cascade, so those
            // rows remain after the item is deleted.
            CreateTable(
                "Measurement.LibraryItems",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 128),
                        LibraryId = c.String(nullable: false, maxLength: 128),
                        LibraryVersion = c.Int(nullable: false),
                        Name = c.String(),
                        Kind = c.Int(nullable: false),
                        MeasurementData_Id = c.Int(),
                        SubstanceData_Id = c.Int(),
                    })
                .PrimaryKey(t => new { t.Id, t.LibraryId, t.LibraryVersion })
                .ForeignKey("Measurement.Libraries", t => new { t.LibraryId, t.LibraryVersion }, cascadeDelete: true)
                .ForeignKey("Measurement.MeasurementDatas", t => t.MeasurementData_Id)
                .ForeignKey("Measurement.SubstanceDatas", t => t.SubstanceData_Id)
                .Index(t => new { t.LibraryId, t.LibraryVersion })
                .Index(t => t.MeasurementData_Id)
                .Index(t => t.SubstanceData_Id);
            
            // Background, foreground and processed spectrum each point at a row in Spectra. All
            // three are optional and none cascades, so a spectrum cannot be deleted while any of
            // them still refers to it. TemperatureSetTimeUtc is required, keeps its offset, and
            // uses precision 7, which is 100 ns steps.
            CreateTable(
                "Measurement.MeasurementDatas",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ComponentCalibrationUrl = c.String(),
                        ComponentCalibrationId = c.Int(),
                        DetectorCalibrationId = c.Int(nullable: false),
                        MolarMass = c.Double(),
                        NonNegativeMolarDensity = c.Double(),
                        Molecule = c.String(),
                        PercentageUnit = c.String(),
                        PercentageValue = c.Double(),
                        MeasurementAgeSeconds = c.Double(),
                        RareEarthOxidStandardUrl = c.String(),
                        TemperatureCelcius = c.Double(),
                        TimeSinceStandardizationSeconds = c.Double(),
                        ProcessingSettingsId = c.Int(),
                        ValidItemsMask = c.Int(nullable: false),
                        ElementCalibrationAge = c.Double(),
                        StatusId = c.String(),
                        TemperatureSetTimeUtc = c.DateTimeOffset(nullable: false, precision: 7),
                        StandardizationAge = c.Double(),
                        IntensityCalibrationId = c.Int(nullable: false),
                        TemperatureStatusId = c.String(),
                        Background_Id = c.Int(),
                        Foreground_Id = c.Int(),
                        ProcessedSpectrum_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("Measurement.Spectra", t => t.Background_Id)
                .ForeignKey("Measurement.Spectra", t => t.Foreground_Id)
                .ForeignKey("Measurement.Spectra", t => t.ProcessedSpectrum_Id)
                .Index(t => t.Background_Id)
                .Index(t => t.Foreground_Id)
                .Index(t => t.ProcessedSpectrum_Id);
            
            CreateTable(
                "Measurement.Spectra",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Channel = c.Int(nullable: false),
                        ChannelEnergyFitError = c.Boolean(nullable: false),
                        EnergyOffset = c.Int(),
                        AmpEnergyOffset = c.Int(),
                        AmpEnergyScale = c.Int(),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "Measurement.SubstanceDatas",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Molecule = c.String(),
                        NameLanguageSpecificDatas = c.String(),
                        SubstanceLanguageSpecificDataId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "Measurement.SubstanceLanguageSpecificDatas",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Language = c.String(),
                        OfficialName = c.String(),
                        DecompositionProducts = c.String(),
                        Synonyms = c.String(),
                        Comment = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            // The key is also the foreign key, so each SubstanceLanguageSpecificDatas row has at
            // most one custom-data row. The key value must be supplied, not generated.
            CreateTable(
                "Measurement.SubstanceCustomDatas",
                c => new
                    {
                        SubstanceLanguageSpecificDataId = c.Int(nullable: false),
                        Custom = c.String(),
                    })
                .PrimaryKey(t => t.SubstanceLanguageSpecificDataId)
                .ForeignKey("Measurement.SubstanceLanguageSpecificDatas", t => t.SubstanceLanguageSpecificDataId)
                .Index(t => t.SubstanceLanguageSpecificDataId);
            
            // Uses the same shared key as SubstanceCustomDatas, so there is at most one GHS row
            // per language-specific substance row.
            CreateTable(
                "Measurement.SubstanceGhsDatas",
                c => new
                    {
                        SubstanceLanguageSpecificDataId = c.Int(nullable: false),
                        CalculatedLabelFile = c.String(),
                        PrintedLabelFile = c.String(),
                        ResidualRiskReportFile = c.String(),
                        JournalName = c.String(),
                        ProposalVersion = c.String(),
                        TemplateRevisionDate = c.String(),
                        AdditionalLabelingElements = c.String(),
                        CalculatedBy = c.String(),
                        CalculatationDate = c.String(),
                        ControlledBy = c.String(),
                        ControlDate = c.String(),
                        CalculatedFinalLabelFile = c.String(),
                        ChosenFinalLabelFile = c.String(),
                        ChosenFinalGhsClassFile = c.String(),
                        GhsDataWarning = c.String(),
                        SdsDataWarning = c.String(),
                        PropertyWarning = c.String(),
                        ClassificationWarning = c.String(),
                    })
                .PrimaryKey(t => t.SubstanceLanguageSpecificDataId)
                .ForeignKey("Measurement.SubstanceLanguageSpecificDatas", t => t.SubstanceLanguageSpecificDataId)
                .Index(t => t.SubstanceLanguageSpecificDataId);
            
            // Many classifications may belong to one GHS row. The reference is optional; a row
            // with a null reference belongs to none. A GHS row cannot be deleted while any
            // classification still refers to it.
            CreateTable(
                "Measurement.SubstanceGhsClassifications",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        GhsClassId = c.String(),
                        ClassificationCategory = c.String(),
                        LowerLimitOnExclusiveBoundary = c.String(),
                        SortOrder = c.Int(nullable: false),
                        LowerLimitOnInclusiveBoundary = c.String(),
                        UpperLimitOnInclusiveBoundary = c.String(),
                        UpperLimitOnExclusiveBoundary = c.String(),
                        SubstanceGhsData_SubstanceLanguageSpecificDataId = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("Measurement.SubstanceGhsDatas", t => t.SubstanceGhsData_SubstanceLanguageSpecificDataId)
                .Index(t => t.SubstanceGhsData_SubstanceLanguageSpecificDataId);
            
            // Has the same optional many-to-one link to SubstanceGhsDatas as the classifications.
            CreateTable(
                "Measurement.SubstanceGhsPrecautionaries",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        RiskPhrase = c.String(),
                        AllowedPhrases = c.String(),
                        SubstanceGhsData_SubstanceLanguageSpecificDataId = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("Measurement.SubstanceGhsDatas", t => t.SubstanceGhsData_SubstanceLanguageSpecificDataId)
                .Index(t => t.SubstanceGhsData_SubstanceLanguageSpecificDataId);
            
            // Versioned like libraries: (Id, Version) identifies one version of a measurement.
            CreateTable(
                "Measurement.Measurements",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 128),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(),
                        DeviceId = c.Int(nullable: false),
                        LastModified = c.DateTime(nullable: false),
                        Name = c.String(),
                        MeasuredAt = c.DateTime(),
                        Comment = c.String(),
                        MeasurementData_Id = c.Int(),
                    })
                .PrimaryKey(t => new { t.Id, t.Version })
                .ForeignKey("Measurement.MeasurementDatas", t => t.MeasurementData_Id)
                .Index(t => t.MeasurementData_Id);
            
            // The key doubles as the foreign key to Measurements, so a measurement version has at
            // most one result. Because nothing cascades, the result and the rows that refer to it
            // must be removed before the measurement.
            CreateTable(
                "Measurement.MeasurementResults",
                c => new
                    {
                        MeasurementId = c.String(nullable: false, maxLength: 128),
                        MeasurementVersion = c.Int(nullable: false),
                        OffsetSeconds = c.Int(nullable: false),
                        ProcedureComponentMask = c.Int(nullable: false),
                        OriginProcedure = c.String(),
                        Status = c.Int(nullable: false),
                        DataSource = c.String(),
                        Result_ValidityMask = c.Int(nullable: false),
                        ProcessedSpectrum_QualityControlReportId = c.Int(),
                        Result_Unit = c.String(),
                        Result_Text = c.String(),
                        Result_Value = c.Double(),
                        Methods_Name = c.String(),
                        Methods_Measurement = c.Boolean(nullable: false),
                        Methods_Description = c.String(),
                        Result_Minimum = c.Double(),
                        Result_Maximum = c.Double(),
                        Result_Deviation = c.Double(),
                        Result_Precision = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.MeasurementId, t.MeasurementVersion })
                .ForeignKey("Measurement.Measurements", t => new { t.MeasurementId, t.MeasurementVersion })
                .Index(t => new { t.MeasurementId, t.MeasurementVersion });
            
            // Keyed the same way as its result, so each result has at most one Calibrates row, and
            // that row must be deleted before the result.
            CreateTable(
                "Measurement.Calibrates",
                c => new
                    {
                        MeasurementId = c.String(nullable: false, maxLength: 128),
                        MeasurementVersion = c.Int(nullable: false),
                        PointCount = c.Int(nullable: false),
                        Offset = c.Double(nullable: false),
                        OffsetUnit = c.String(),
                        Gain = c.Double(nullable: false),
                        GainUnit = c.String(),
                        Degree = c.Int(nullable: false),
                        Factor = c.Double(nullable: false),
                        FactorUnit = c.String(),
                        ValidityMask = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.MeasurementId, t.MeasurementVersion })
                .ForeignKey("Measurement.MeasurementResults", t => new { t.MeasurementId, t.MeasurementVersion })
                .Index(t => new { t.MeasurementId, t.MeasurementVersion });
            
            // Every column of both references is nullable. SQL Server checks a composite foreign
            // key only when all of its columns are non-null, so a row with LibraryItem_Id set but
            // LibraryItem_LibraryVersion null needs no matching item. Neither reference cascades,
            // so a match that still points at an item blocks deleting that item and, with it, the
            // cascading delete of its library version.
            CreateTable(
                "Measurement.MeasurementResultMatches",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PropertyA = c.String(),
                        PropertyB = c.String(),
                        Rank = c.Int(),
                        Probability = c.Double(),
                        LibraryItem_Id = c.String(maxLength: 128),
                        LibraryItem_LibraryId = c.String(maxLength: 128),
                        LibraryItem_LibraryVersion = c.Int(),
                        MeasurementResult_MeasurementId = c.String(maxLength: 128),
                        MeasurementResult_MeasurementVersion = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("Measurement.LibraryItems", t => new { t.LibraryItem_Id, t.LibraryItem_LibraryId, t.LibraryItem_LibraryVersion })
                .ForeignKey("Measurement.MeasurementResults", t => new { t.MeasurementResult_MeasurementId, t.MeasurementResult_MeasurementVersion })
                .Index(t => new { t.LibraryItem_Id, t.LibraryItem_LibraryId, t.LibraryItem_LibraryVersion })
                .Index(t => new { t.MeasurementResult_MeasurementId, t.MeasurementResult_MeasurementVersion });
            
            // Links library versions to LibraryLanguageSpecificDatas. The three-part key allows
            // each pair only once, and deleting either side removes its links.
            CreateTable(
                "Measurement.LibraryLanguageDatas",
                c => new
                    {
                        LibraryId = c.String(nullable: false, maxLength: 128),
                        LibraryVersion = c.Int(nullable: false),
                        LanguageDataId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.LibraryId, t.LibraryVersion, t.LanguageDataId })
                .ForeignKey("Measurement.Libraries", t => new { t.LibraryId, t.LibraryVersion }, cascadeDelete: true)
                .ForeignKey("Measurement.LibraryLanguageSpecificDatas", t => t.LanguageDataId, cascadeDelete: true)
                .Index(t => new { t.LibraryId, t.LibraryVersion })
                .Index(t => t.LanguageDataId);
            
            // Links items to categories, each pair only once. Deleting an item, its library
            // version or a category removes the matching links.
            CreateTable(
                "Measurement.LibraryItemCategories",
                c => new
                    {
                        LibraryItemId = c.String(nullable: false, maxLength: 128),
                        LibraryId = c.String(nullable: false, maxLength: 128),
                        LibraryVersion = c.Int(nullable: false),
                        CategoryId = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => new { t.LibraryItemId, t.LibraryId, t.LibraryVersion, t.CategoryId })
                .ForeignKey("Measurement.LibraryItems", t => new { t.LibraryItemId, t.LibraryId, t.LibraryVersion }, cascadeDelete: true)
                .ForeignKey("Measurement.Categories", t => t.CategoryId, cascadeDelete: true)
                .Index(t => new { t.LibraryItemId, t.LibraryId, t.LibraryVersion })
                .Index(t => t.CategoryId);
            
            // Links items to SubstanceLanguageSpecificDatas rows, each pair only once, and
            // cascades from both sides like the other link tables.
            CreateTable(
                "Measurement.LibraryItemLanguageDatas",
                c => new
                    {
                        LibraryItemId = c.String(nullable: false, maxLength: 128),
                        LibraryId = c.String(nullable: false, maxLength: 128),
                        LibraryVersion = c.Int(nullable: false),
                        LanguageDataId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.LibraryItemId, t.LibraryId, t.LibraryVersion, t.LanguageDataId })
                .ForeignKey("Measurement.LibraryItems", t => new { t.LibraryItemId, t.LibraryId, t.LibraryVersion }, cascadeDelete: true)
                .ForeignKey("Measurement.SubstanceLanguageSpecificDatas", t => t.LanguageDataId, cascadeDelete: true)
                .Index(t => new { t.LibraryItemId, t.LibraryId, t.LibraryVersion })
                .Index(t => t.LanguageDataId);
            
        }
    }
}
