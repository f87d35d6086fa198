/*
 * Moves the Measurement schema between two shapes: Up brings the tables to the columns and keys of
 * the entity classes, and Down takes them back. Up first drops foreign keys and the
 * Libraries.Data_Id index, then creates ImageCaptures and adds columns. It next makes Data_Id
 * nullable, rebuilds the index and keys, and finally drops the old columns and the
 * MemberMeasurements table. Down runs the same steps in mirror order. No statement copies data
 * between columns, so dropped columns and tables lose their data, and the reverse step restores
 * only their structure, empty or filled with defaults.
 */
namespace MeasurementService.Db.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class CurrentModel : DbMigration
    {
        /// <summary>
        /// Runs in four stages whose order matters. First it drops the keys and the Data_Id index,
        /// then creates the new table and columns. Next it alters Data_Id and puts the index and
        /// keys back, and last it drops the old columns and MemberMeasurements. Each of the
        /// twenty-two keys dropped at the start is added again further down, after the column work.
        /// </summary>
        public override void Up()
        {
            // SQL Server will not alter a column that a foreign key or index still uses. This key
            // on Libraries.Data_Id, and the index dropped just below, must therefore go before
            // Data_Id is made nullable.
            DropForeignKey("Measurement.Libraries", "Data_Id", "Measurement.LibraryDatas");
            // A composite key is named by its dependent columns in order. LibraryItems reach their
            // library version through (LibraryId, LibraryVersion), which matches the (Id, Version)
            // key of Libraries.
            DropForeignKey("Measurement.LibraryItems", new[] { "LibraryId", "LibraryVersion" }, "Measurement.Libraries");
            DropForeignKey("Measurement.LibraryItems", "MeasurementData_Id", "Measurement.MeasurementDatas");
            DropForeignKey("Measurement.LibraryItems", "SubstanceData_Id", "Measurement.SubstanceDatas");
            // MeasurementDatas refers to three spectra, each through its own column. All three
            // keys come back after the column changes, pointing at Spectra.Id.
            DropForeignKey("Measurement.MeasurementDatas", "Background_Id", "Measurement.Spectra");
            DropForeignKey("Measurement.MeasurementDatas", "Foreground_Id", "Measurement.Spectra");
            DropForeignKey("Measurement.MeasurementDatas", "ProcessedSpectrum_Id", "Measurement.Spectra");
            // SubstanceCustomDatas and SubstanceGhsDatas reference SubstanceLanguageSpecificDatas
            // directly. Classifications and precautionaries reach that language data only through
            // SubstanceGhsDatas.
            DropForeignKey("Measurement.SubstanceCustomDatas", "SubstanceLanguageSpecificDataId", "Measurement.SubstanceLanguageSpecificDatas");
            DropForeignKey("Measurement.SubstanceGhsDatas", "SubstanceLanguageSpecificDataId", "Measurement.SubstanceLanguageSpecificDatas");
            DropForeignKey("Measurement.SubstanceGhsClassifications", "SubstanceGhsData_SubstanceLanguageSpecificDataId", "Measurement.SubstanceGhsDatas");
            DropForeignKey("Measurement.SubstanceGhsPrecautionaries", "SubstanceGhsData_SubstanceLanguageSpecificDataId", "Measurement.SubstanceGhsDatas");
            DropForeignKey("Measurement.Measurements", "MeasurementData_Id", "Measurement.MeasurementDatas");
            // The chain from Measurements to MeasurementResults, and from there to Calibrates and
            // MeasurementResultMatches, uses two-column keys (Id or MeasurementId, plus version).
            // The same columns are used when the chain is rebuilt.
            DropForeignKey("Measurement.MeasurementResults", new[] { "MeasurementId", "MeasurementVersion" }, "Measurement.Measurements");
            DropForeignKey("Measurement.Calibrates", new[] { "MeasurementId", "MeasurementVersion" }, "Measurement.MeasurementResults");
            DropForeignKey("Measurement.MeasurementResultMatches", new[] { "LibraryItem_Id", "LibraryItem_LibraryId", "LibraryItem_LibraryVersion" }, "Measurement.LibraryItems");
            DropForeignKey("Measurement.MeasurementResultMatches", new[] { "MeasurementResult_MeasurementId", "MeasurementResult_MeasurementVersion" }, "Measurement.MeasurementResults");
            // LibraryLanguageDatas, LibraryItemCategories and LibraryItemLanguageDatas are link
            // tables. Each row pairs a library or library item with one language-data or category
            // row, so each table has two keys, one per side.
            DropForeignKey("Measurement.LibraryLanguageDatas", new[] { "LibraryId", "LibraryVersion" }, "Measurement.Libraries");
            DropForeignKey("Measurement.LibraryLanguageDatas", "LanguageDataId", "Measurement.LibraryLanguageSpecificDatas");
            DropForeignKey("Measurement.LibraryItemCategories", new[] { "LibraryItemId", "LibraryId", "LibraryVersion" }, "Measurement.LibraryItems");
            DropForeignKey("Measurement.LibraryItemCategories", "CategoryId", "Measurement.Categories");
            DropForeignKey("Measurement.LibraryItemLanguageDatas", new[] { "LibraryItemId", "LibraryId", "LibraryVersion" }, "Measurement.LibraryItems");
            DropForeignKey("Measurement.LibraryItemLanguageDatas", "LanguageDataId", "Measurement.SubstanceLanguageSpecificDatas");
            // The Data_Id index is dropped before the column is altered and is built again right
            // after the alteration.
            DropIndex("Measurement.Libraries", new[] { "Data_Id" });
            // Creates the table behind ImageCapture. Id is limited to 128 characters because an
            // index key cannot be an unlimited string, and Version completes the composite key.
            // Every capture setting is nullable, and the five audit columns at the end mirror the
            // base class.
            CreateTable(
                "Measurement.ImageCaptures",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 128),
                        Version = c.Int(nullable: false),
                        State = c.Int(nullable: false),
                        Tag = c.String(),
                        Path = c.String(),
                        Filename = c.String(),
                        Notes = c.String(),
                        CaptureTime = c.DateTime(),
                        CaptureHeightMillimetres = c.Double(),
                        LeftMetres = c.Double(),
                        LeftOffsetMetres = c.Double(),
                        TopMetres = c.Double(),
                        TopOffsetMetres = c.Double(),
                        CaptureWidthMillimetres = c.Double(),
                        CurrentMilliamps = c.Double(),
                        FocalSpot = c.String(),
                        IntegrationPeriod = c.Time(precision: 7),
                        NoiseReduction = c.Double(),
                        OversampleRate = c.Int(),
                        PotentialKilovolts = c.Double(),
                        PulseCount = c.Int(),
                        Resolution = c.Double(),
                        ActualScanTime = c.Time(precision: 7),
                        ShotTime = c.Time(precision: 7),
                        VerticalPixels = c.Int(),
                        HorizontalPixels = c.Int(),
                        PixelHeightMillimetres = c.Double(),
                        PixelWidthMillimetres = c.Double(),
                        RequestedScanTime = c.Time(precision: 7),
                        CreatedDate = c.DateTime(nullable: false),
                        CreatedBy = c.String(),
                        UpdatedDate = c.DateTime(),
                        UpdatedBy = c.String(),
                        UpdateCount = c.Int(),
                    })
                .PrimaryKey(t => new { t.Id, t.Version });
            
            // Category keeps its caller-given string Id and gains only Name.
            AddColumn("Measurement.Categories", "Name", c => c.String());
            // State is non-null on a table that may already hold rows. Entity Framework's
            // generated SQL fills existing rows with the type's default, so every existing library
            // gets state zero.
            AddColumn("Measurement.Libraries", "State", c => c.Int(nullable: false));
            // CheckedOutTo and the update columns are nullable, so existing libraries come out
            // checked out to nobody and with no update recorded.
            AddColumn("Measurement.Libraries", "CheckedOutTo", c => c.String());
            // CreatedDate is non-null, so existing libraries receive a fixed default instead of
            // their real creation time.
            AddColumn("Measurement.Libraries", "CreatedDate", c => c.DateTime(nullable: false));
            AddColumn("Measurement.Libraries", "UpdatedDate", c => c.DateTime());
            AddColumn("Measurement.Libraries", "UpdatedBy", c => c.String());
            AddColumn("Measurement.Libraries", "UpdateCount", c => c.Int());
            // LibraryDatas now holds the default language, the data-type collection as one string
            // column, and the library type as a non-null int.
            AddColumn("Measurement.LibraryDatas", "DefaultLanguage", c => c.String());
            AddColumn("Measurement.LibraryDatas", "DataTypes", c => c.String());
            AddColumn("Measurement.LibraryDatas", "Type", c => c.Int(nullable: false));
            // Language, Title and Description sit beside the Name, Author and Comment columns
            // dropped further down. Nothing copies values across, so the old texts are lost.
            AddColumn("Measurement.LibraryLanguageSpecificDatas", "Language", c => c.String());
            AddColumn("Measurement.LibraryLanguageSpecificDatas", "Title", c => c.String());
            AddColumn("Measurement.LibraryLanguageSpecificDatas", "Description", c => c.String());
            // LibraryItems gain Tag and a non-null State while losing Name and Kind further down,
            // again with no data carried over.
            AddColumn("Measurement.LibraryItems", "Tag", c => c.String());
            AddColumn("Measurement.LibraryItems", "State", c => c.Int(nullable: false));
            // LibraryItems get all five audit columns, including CreatedBy. Libraries and
            // Measurements get only four of them in this migration.
            AddColumn("Measurement.LibraryItems", "CreatedDate", c => c.DateTime(nullable: false));
            AddColumn("Measurement.LibraryItems", "CreatedBy", c => c.String());
            AddColumn("Measurement.LibraryItems", "UpdatedDate", c => c.DateTime());
            AddColumn("Measurement.LibraryItems", "UpdatedBy", c => c.String());
            AddColumn("Measurement.LibraryItems", "UpdateCount", c => c.Int());
            // Twenty measurement-data columns arrive. Only MeasurementType, ExposureMode, Time and
            // AggregationState are non-null, so those four get type defaults in existing rows and
            // the rest stay null.
            AddColumn("Measurement.MeasurementDatas", "SessionNo", c => c.Int());
            AddColumn("Measurement.MeasurementDatas", "MeasurementType", c => c.Int(nullable: false));
            AddColumn("Measurement.MeasurementDatas", "CTemp", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "Cm1Resolution", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "Geolocation", c => c.String());
            AddColumn("Measurement.MeasurementDatas", "KpaPressure", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "LaserWavelength", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "Location", c => c.String());
            AddColumn("Measurement.MeasurementDatas", "MwLaserPower", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "NmResolution", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "NoScans", c => c.Int());
            AddColumn("Measurement.MeasurementDatas", "ExposureMode", c => c.Int(nullable: false));
            AddColumn("Measurement.MeasurementDatas", "RHumidity", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "Spectroscopist", c => c.String());
            // A datetimeoffset(7) column keeps each moment's UTC offset, unlike the plain datetime
            // audit columns.
            AddColumn("Measurement.MeasurementDatas", "Time", c => c.DateTimeOffset(nullable: false, precision: 7));
            AddColumn("Measurement.MeasurementDatas", "TotScanTime", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "NistPolynomial", c => c.String());
            AddColumn("Measurement.MeasurementDatas", "XnmPolynomial", c => c.String());
            AddColumn("Measurement.MeasurementDatas", "AggregationState", c => c.Int(nullable: false));
            AddColumn("Measurement.MeasurementDatas", "Notes", c => c.String());
            // These match the Spectrum class. SpectrumDataId gets no column because it has only a
            // getter computed from Id.
            AddColumn("Measurement.Spectra", "Type", c => c.Int(nullable: false));
            AddColumn("Measurement.Spectra", "IsLicensed", c => c.Boolean(nullable: false));
            AddColumn("Measurement.Spectra", "SignalStrength", c => c.Int());
            AddColumn("Measurement.Spectra", "Snr", c => c.Int());
            AddColumn("Measurement.Spectra", "FluorescenceStrength", c => c.Int());
            // CasList and DataTypes are plain string columns, like LibraryDatas.DataTypes.
            // RegulatoryType is a non-null int, zero in existing rows.
            AddColumn("Measurement.SubstanceDatas", "CasList", c => c.String());
            AddColumn("Measurement.SubstanceDatas", "DataTypes", c => c.String());
            AddColumn("Measurement.SubstanceDatas", "RegulatoryType", c => c.Int(nullable: false));
            // Name, SynonymList, Notes and ReferenceUriList are nullable strings. The
            // OfficialName, Synonyms, DecompositionProducts and Comment columns dropped further
            // down are not copied into them.
            AddColumn("Measurement.SubstanceLanguageSpecificDatas", "Name", c => c.String());
            AddColumn("Measurement.SubstanceLanguageSpecificDatas", "SynonymList", c => c.String());
            AddColumn("Measurement.SubstanceLanguageSpecificDatas", "Notes", c => c.String());
            AddColumn("Measurement.SubstanceLanguageSpecificDatas", "ReferenceUriList", c => c.String());
            AddColumn("Measurement.SubstanceCustomDatas", "Content", c => c.String());
            // GhsVersion and GhsSignalWord are followed by sixteen numbered section columns,
            // _1_Identification through _16_Other, each a nullable string.
            AddColumn("Measurement.SubstanceGhsDatas", "GhsVersion", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "GhsSignalWord", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_1_Identification", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_2_Hazards", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_3_Composition", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_4_First_Aid", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_5_Fire_Fighting", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_6_Release", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_7_Handling", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_8_ExposureCtrl", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_9_Properties", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_10_Stability", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_11_Toxicological", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_12_Ecological", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_13_Disposal", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_14_Transport", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_15_Regulatory", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "_16_Other", c => c.String());
            // Classifications gain seven columns. Signal is the only non-null one, stored as an
            // int, so existing rows get zero.
            AddColumn("Measurement.SubstanceGhsClassifications", "ClassId", c => c.String());
            AddColumn("Measurement.SubstanceGhsClassifications", "CategoryId", c => c.String());
            AddColumn("Measurement.SubstanceGhsClassifications", "Pictogram", c => c.String());
            AddColumn("Measurement.SubstanceGhsClassifications", "Signal", c => c.Int(nullable: false));
            AddColumn("Measurement.SubstanceGhsClassifications", "SignalWord", c => c.String());
            AddColumn("Measurement.SubstanceGhsClassifications", "Statement", c => c.String());
            AddColumn("Measurement.SubstanceGhsClassifications", "Code", c => c.String());
            // Precautionaries gain Statement and Code, while RiskPhrase and AllowedPhrases are
            // dropped further down.
            AddColumn("Measurement.SubstanceGhsPrecautionaries", "Statement", c => c.String());
            AddColumn("Measurement.SubstanceGhsPrecautionaries", "Code", c => c.String());
            // Measurements gain Tag, a non-null State, and four of the audit columns.
            AddColumn("Measurement.Measurements", "Tag", c => c.String());
            AddColumn("Measurement.Measurements", "State", c => c.Int(nullable: false));
            AddColumn("Measurement.Measurements", "CreatedDate", c => c.DateTime(nullable: false));
            AddColumn("Measurement.Measurements", "UpdatedDate", c => c.DateTime());
            AddColumn("Measurement.Measurements", "UpdatedBy", c => c.String());
            AddColumn("Measurement.Measurements", "UpdateCount", c => c.Int());
            // IdRangeMin and IdRangeMax are non-null ints, so results already stored get zero for
            // both until rewritten.
            AddColumn("Measurement.MeasurementResults", "IdRangeMin", c => c.Int(nullable: false));
            AddColumn("Measurement.MeasurementResults", "IdRangeMax", c => c.Int(nullable: false));
            // LibraryIdList and ScreenType, the two string collections of MeasurementResult, are
            // each a single string column.
            AddColumn("Measurement.MeasurementResults", "LibraryIdList", c => c.String());
            // StatusId and StatusShift store their enum values as non-null ints; existing rows
            // hold zero in both.
            AddColumn("Measurement.MeasurementResults", "StatusId", c => c.Int(nullable: false));
            AddColumn("Measurement.MeasurementResults", "StatusText", c => c.String());
            AddColumn("Measurement.MeasurementResults", "StatusShift", c => c.Int(nullable: false));
            AddColumn("Measurement.MeasurementResults", "ResultSelectedSolution", c => c.Int());
            AddColumn("Measurement.MeasurementResults", "LocalLibraryId", c => c.String());
            AddColumn("Measurement.MeasurementResults", "LocalLibraryTitle", c => c.String());
            AddColumn("Measurement.MeasurementResults", "ScreenPassLimit", c => c.Double());
            AddColumn("Measurement.MeasurementResults", "ScreenType", c => c.String());
            // IsMixture is a non-null bit, so every existing result reads as not a mixture.
            AddColumn("Measurement.MeasurementResults", "IsMixture", c => c.Boolean(nullable: false));
            AddColumn("Measurement.MeasurementResults", "IdentifySingleCompoundLimit", c => c.Double());
            AddColumn("Measurement.MeasurementResults", "IdentifyMixtureCompoundLimit", c => c.Double());
            AddColumn("Measurement.MeasurementResults", "VerifyTarget", c => c.Double());
            // ErrorCode is non-null, so existing results get error code zero.
            AddColumn("Measurement.MeasurementResults", "ErrorCode", c => c.Int(nullable: false));
            // Nine Calibrate columns are added, and nine older ones are dropped at the end of the
            // column drops. Wavelengths, target, decision and scores are non-null, and the three
            // reference-peak lists are strings.
            AddColumn("Measurement.Calibrates", "CalibrateDecision", c => c.Int(nullable: false));
            AddColumn("Measurement.Calibrates", "CalibrationTarget", c => c.Double(nullable: false));
            AddColumn("Measurement.Calibrates", "CalibrateReferencePeaks", c => c.String());
            AddColumn("Measurement.Calibrates", "CurrentCalibrationLaserWavelength", c => c.Double(nullable: false));
            AddColumn("Measurement.Calibrates", "CurrentCalibrationReferencePeaks", c => c.String());
            AddColumn("Measurement.Calibrates", "CurrentCalibrationScore", c => c.Int(nullable: false));
            AddColumn("Measurement.Calibrates", "NewCalibrationLaserWavelength", c => c.Double(nullable: false));
            AddColumn("Measurement.Calibrates", "NewCalibrationReferencePeaks", c => c.String());
            AddColumn("Measurement.Calibrates", "NewCalibrationScore", c => c.Int(nullable: false));
            // Score and MixtureCoefficient are nullable, matching int? and double? on
            // MeasurementResultMatch.
            AddColumn("Measurement.MeasurementResultMatches", "Score", c => c.Int());
            AddColumn("Measurement.MeasurementResultMatches", "MixtureCoefficient", c => c.Double());
            // Data_Id becomes nullable, so a library row may exist without a LibraryDatas row.
            // Down turns it back to non-null.
            AlterColumn("Measurement.Libraries", "Data_Id", c => c.Int());
            // The index is rebuilt on the altered column, before the key that uses it.
            CreateIndex("Measurement.Libraries", "Data_Id");
            // This key has no cascade, so the database refuses to delete a LibraryDatas row while
            // a library still points at it.
            AddForeignKey("Measurement.Libraries", "Data_Id", "Measurement.LibraryDatas", "Id");
            // Cascades on the link tables remove only link rows. Deleting a library version
            // removes its LibraryLanguageDatas rows, but the LibraryLanguageSpecificDatas rows
            // they pointed at remain.
            AddForeignKey("Measurement.LibraryLanguageDatas", new[] { "LibraryId", "LibraryVersion" }, "Measurement.Libraries", new[] { "Id", "Version" }, cascadeDelete: true);
            AddForeignKey("Measurement.LibraryLanguageDatas", "LanguageDataId", "Measurement.LibraryLanguageSpecificDatas", "Id", cascadeDelete: true);
            AddForeignKey("Measurement.LibraryItemCategories", new[] { "LibraryItemId", "LibraryId", "LibraryVersion" }, "Measurement.LibraryItems", new[] { "Id", "LibraryId", "LibraryVersion" }, cascadeDelete: true);
            AddForeignKey("Measurement.LibraryItemCategories", "CategoryId", "Measurement.Categories", "Id", cascadeDelete: true);
            // Example: deleting library version (L, 2) cascades to its LibraryItems, and each
            // deleted item cascades to its LibraryItemCategories and LibraryItemLanguageDatas
            // rows. If an item is still referenced by a MeasurementResultMatches row, the whole
            // delete fails, because that key has no cascade.
            AddForeignKey("Measurement.LibraryItems", new[] { "LibraryId", "LibraryVersion" }, "Measurement.Libraries", new[] { "Id", "Version" }, cascadeDelete: true);
            // The three spectrum keys have no cascade, so a spectrum used by any measurement data
            // cannot be deleted first.
            AddForeignKey("Measurement.MeasurementDatas", "Background_Id", "Measurement.Spectra", "Id");
            AddForeignKey("Measurement.MeasurementDatas", "Foreground_Id", "Measurement.Spectra", "Id");
            AddForeignKey("Measurement.MeasurementDatas", "ProcessedSpectrum_Id", "Measurement.Spectra", "Id");
            AddForeignKey("Measurement.LibraryItems", "MeasurementData_Id", "Measurement.MeasurementDatas", "Id");
            AddForeignKey("Measurement.LibraryItems", "SubstanceData_Id", "Measurement.SubstanceDatas", "Id");
            // For SubstanceGhsDatas, SubstanceLanguageSpecificDataId is both the foreign key here
            // and the column the classification and precautionary keys point at. It therefore
            // serves as that table's key, at most one GHS row per language-data row.
            AddForeignKey("Measurement.SubstanceCustomDatas", "SubstanceLanguageSpecificDataId", "Measurement.SubstanceLanguageSpecificDatas", "Id");
            AddForeignKey("Measurement.SubstanceGhsClassifications", "SubstanceGhsData_SubstanceLanguageSpecificDataId", "Measurement.SubstanceGhsDatas", "SubstanceLanguageSpecificDataId");
            AddForeignKey("Measurement.SubstanceGhsPrecautionaries", "SubstanceGhsData_SubstanceLanguageSpecificDataId", "Measurement.SubstanceGhsDatas", "SubstanceLanguageSpecificDataId");
            AddForeignKey("Measurement.SubstanceGhsDatas", "SubstanceLanguageSpecificDataId", "Measurement.SubstanceLanguageSpecificDatas", "Id");
            AddForeignKey("Measurement.LibraryItemLanguageDatas", new[] { "LibraryItemId", "LibraryId", "LibraryVersion" }, "Measurement.LibraryItems", new[] { "Id", "LibraryId", "LibraryVersion" }, cascadeDelete: true);
            AddForeignKey("Measurement.LibraryItemLanguageDatas", "LanguageDataId", "Measurement.SubstanceLanguageSpecificDatas", "Id", cascadeDelete: true);
            // Without cascade, a MeasurementDatas row cannot be deleted while a measurement still
            // uses it.
            AddForeignKey("Measurement.Measurements", "MeasurementData_Id", "Measurement.MeasurementDatas", "Id");
            // Calibrates shares the composite key of MeasurementResults. With no cascade, a result
            // that has a Calibrate row can be deleted only after that row.
            AddForeignKey("Measurement.Calibrates", new[] { "MeasurementId", "MeasurementVersion" }, "Measurement.MeasurementResults", new[] { "MeasurementId", "MeasurementVersion" });
            // A result's own key is the foreign key to Measurements (Id, Version), so each
            // measurement version has at most one result.
            AddForeignKey("Measurement.MeasurementResults", new[] { "MeasurementId", "MeasurementVersion" }, "Measurement.Measurements", new[] { "Id", "Version" });
            // Matches reference a library item through three columns and a result through two;
            // neither key cascades.
            AddForeignKey("Measurement.MeasurementResultMatches", new[] { "LibraryItem_Id", "LibraryItem_LibraryId", "LibraryItem_LibraryVersion" }, "Measurement.LibraryItems", new[] { "Id", "LibraryId", "LibraryVersion" });
            AddForeignKey("Measurement.MeasurementResultMatches", new[] { "MeasurementResult_MeasurementId", "MeasurementResult_MeasurementVersion" }, "Measurement.MeasurementResults", new[] { "MeasurementId", "MeasurementVersion" });
            // Column drops start only here, after every new column and key exists. Each drop
            // deletes the column's data for good; Down brings the column back without its data.
            DropColumn("Measurement.Categories", "Version");
            DropColumn("Measurement.Libraries", "ImportedAt");
            DropColumn("Measurement.Libraries", "ImportType");
            DropColumn("Measurement.Libraries", "LastModified");
            DropColumn("Measurement.Libraries", "Name");
            DropColumn("Measurement.Libraries", "ItemCount");
            DropColumn("Measurement.LibraryDatas", "ApplicationDomain_Id");
            DropColumn("Measurement.LibraryDatas", "CreatedBy");
            DropColumn("Measurement.LibraryDatas", "AccessLock");
            DropColumn("Measurement.LibraryLanguageSpecificDatas", "Name");
            DropColumn("Measurement.LibraryLanguageSpecificDatas", "Author");
            DropColumn("Measurement.LibraryLanguageSpecificDatas", "Comment");
            DropColumn("Measurement.LibraryItems", "Name");
            DropColumn("Measurement.LibraryItems", "Kind");
            // Twenty MeasurementDatas columns go, as many as were added above, but none of their
            // values carry over to the new ones.
            DropColumn("Measurement.MeasurementDatas", "ComponentCalibrationUrl");
            DropColumn("Measurement.MeasurementDatas", "ComponentCalibrationId");
            DropColumn("Measurement.MeasurementDatas", "DetectorCalibrationId");
            DropColumn("Measurement.MeasurementDatas", "MolarMass");
            DropColumn("Measurement.MeasurementDatas", "NonNegativeMolarDensity");
            DropColumn("Measurement.MeasurementDatas", "Molecule");
            DropColumn("Measurement.MeasurementDatas", "PercentageUnit");
            DropColumn("Measurement.MeasurementDatas", "PercentageValue");
            DropColumn("Measurement.MeasurementDatas", "MeasurementAgeSeconds");
            DropColumn("Measurement.MeasurementDatas", "RareEarthOxidStandardUrl");
            DropColumn("Measurement.MeasurementDatas", "TemperatureCelcius");
            DropColumn("Measurement.MeasurementDatas", "TimeSinceStandardizationSeconds");
            DropColumn("Measurement.MeasurementDatas", "ProcessingSettingsId");
            DropColumn("Measurement.MeasurementDatas", "ValidItemsMask");
            DropColumn("Measurement.MeasurementDatas", "ElementCalibrationAge");
            DropColumn("Measurement.MeasurementDatas", "StatusId");
            DropColumn("Measurement.MeasurementDatas", "TemperatureSetTimeUtc");
            DropColumn("Measurement.MeasurementDatas", "StandardizationAge");
            DropColumn("Measurement.MeasurementDatas", "IntensityCalibrationId");
            DropColumn("Measurement.MeasurementDatas", "TemperatureStatusId");
            // Spectra lose their five channel and energy columns; the new Type, IsLicensed and
            // strength columns added above replace nothing.
            DropColumn("Measurement.Spectra", "Channel");
            DropColumn("Measurement.Spectra", "ChannelEnergyFitError");
            DropColumn("Measurement.Spectra", "EnergyOffset");
            DropColumn("Measurement.Spectra", "AmpEnergyOffset");
            DropColumn("Measurement.Spectra", "AmpEnergyScale");
            DropColumn("Measurement.SubstanceDatas", "Molecule");
            DropColumn("Measurement.SubstanceDatas", "NameLanguageSpecificDatas");
            // This column goes from SubstanceDatas. Down re-adds it as a non-null int with no
            // foreign key, so restored rows hold the default instead of a link.
            DropColumn("Measurement.SubstanceDatas", "SubstanceLanguageSpecificDataId");
            DropColumn("Measurement.SubstanceLanguageSpecificDatas", "OfficialName");
            DropColumn("Measurement.SubstanceLanguageSpecificDatas", "DecompositionProducts");
            DropColumn("Measurement.SubstanceLanguageSpecificDatas", "Synonyms");
            DropColumn("Measurement.SubstanceLanguageSpecificDatas", "Comment");
            DropColumn("Measurement.SubstanceCustomDatas", "Custom");
            // Eighteen file, date, warning and name columns leave SubstanceGhsDatas. The dates
            // among them were strings, and Down restores them as strings.
            DropColumn("Measurement.SubstanceGhsDatas", "CalculatedLabelFile");
            DropColumn("Measurement.SubstanceGhsDatas", "PrintedLabelFile");
            DropColumn("Measurement.SubstanceGhsDatas", "ResidualRiskReportFile");
            DropColumn("Measurement.SubstanceGhsDatas", "JournalName");
            DropColumn("Measurement.SubstanceGhsDatas", "ProposalVersion");
            DropColumn("Measurement.SubstanceGhsDatas", "TemplateRevisionDate");
            DropColumn("Measurement.SubstanceGhsDatas", "AdditionalLabelingElements");
            DropColumn("Measurement.SubstanceGhsDatas", "CalculatedBy");
            DropColumn("Measurement.SubstanceGhsDatas", "CalculatationDate");
            DropColumn("Measurement.SubstanceGhsDatas", "ControlledBy");
            DropColumn("Measurement.SubstanceGhsDatas", "ControlDate");
            DropColumn("Measurement.SubstanceGhsDatas", "CalculatedFinalLabelFile");
            DropColumn("Measurement.SubstanceGhsDatas", "ChosenFinalLabelFile");
            DropColumn("Measurement.SubstanceGhsDatas", "ChosenFinalGhsClassFile");
            DropColumn("Measurement.SubstanceGhsDatas", "GhsDataWarning");
            DropColumn("Measurement.SubstanceGhsDatas", "SdsDataWarning");
            DropColumn("Measurement.SubstanceGhsDatas", "PropertyWarning");
            DropColumn("Measurement.SubstanceGhsDatas", "ClassificationWarning");
            // Classifications lose seven columns, including four boundary limits that Down
            // restores as strings and a non-null SortOrder.
            DropColumn("Measurement.SubstanceGhsClassifications", "GhsClassId");
            DropColumn("Measurement.SubstanceGhsClassifications", "ClassificationCategory");
            DropColumn("Measurement.SubstanceGhsClassifications", "LowerLimitOnExclusiveBoundary");
            DropColumn("Measurement.SubstanceGhsClassifications", "SortOrder");
            DropColumn("Measurement.SubstanceGhsClassifications", "LowerLimitOnInclusiveBoundary");
            DropColumn("Measurement.SubstanceGhsClassifications", "UpperLimitOnInclusiveBoundary");
            DropColumn("Measurement.SubstanceGhsClassifications", "UpperLimitOnExclusiveBoundary");
            DropColumn("Measurement.SubstanceGhsPrecautionaries", "RiskPhrase");
            DropColumn("Measurement.SubstanceGhsPrecautionaries", "AllowedPhrases");
            // Measurements lose DeviceId, LastModified, Name, MeasuredAt and Comment, whose values
            // are not moved into Tag or the audit columns.
            DropColumn("Measurement.Measurements", "DeviceId");
            DropColumn("Measurement.Measurements", "LastModified");
            DropColumn("Measurement.Measurements", "Name");
            DropColumn("Measurement.Measurements", "MeasuredAt");
            DropColumn("Measurement.Measurements", "Comment");
            // Seventeen result columns go, among them the Result_ and Methods_ groups. Down
            // restores each one empty or filled with defaults.
            DropColumn("Measurement.MeasurementResults", "OffsetSeconds");
            DropColumn("Measurement.MeasurementResults", "ProcedureComponentMask");
            DropColumn("Measurement.MeasurementResults", "OriginProcedure");
            DropColumn("Measurement.MeasurementResults", "Status");
            DropColumn("Measurement.MeasurementResults", "DataSource");
            DropColumn("Measurement.MeasurementResults", "Result_ValidityMask");
            DropColumn("Measurement.MeasurementResults", "ProcessedSpectrum_QualityControlReportId");
            DropColumn("Measurement.MeasurementResults", "Result_Unit");
            DropColumn("Measurement.MeasurementResults", "Result_Text");
            DropColumn("Measurement.MeasurementResults", "Result_Value");
            DropColumn("Measurement.MeasurementResults", "Methods_Name");
            DropColumn("Measurement.MeasurementResults", "Methods_Measurement");
            DropColumn("Measurement.MeasurementResults", "Methods_Description");
            DropColumn("Measurement.MeasurementResults", "Result_Minimum");
            DropColumn("Measurement.MeasurementResults", "Result_Maximum");
            DropColumn("Measurement.MeasurementResults", "Result_Deviation");
            DropColumn("Measurement.MeasurementResults", "Result_Precision");
            // The nine older Calibrate columns go only now, after their nine successors were added
            // above.
            DropColumn("Measurement.Calibrates", "PointCount");
            DropColumn("Measurement.Calibrates", "Offset");
            DropColumn("Measurement.Calibrates", "OffsetUnit");
            DropColumn("Measurement.Calibrates", "Gain");
            DropColumn("Measurement.Calibrates", "GainUnit");
            DropColumn("Measurement.Calibrates", "Degree");
            DropColumn("Measurement.Calibrates", "Factor");
            DropColumn("Measurement.Calibrates", "FactorUnit");
            DropColumn("Measurement.Calibrates", "ValidityMask");
            // Match rows lose PropertyA, PropertyB, Rank and Probability, leaving Score and
            // MixtureCoefficient.
            DropColumn("Measurement.MeasurementResultMatches", "PropertyA");
            DropColumn("Measurement.MeasurementResultMatches", "PropertyB");
            DropColumn("Measurement.MeasurementResultMatches", "Rank");
            DropColumn("Measurement.MeasurementResultMatches", "Probability");
            // No foreign key to or from MemberMeasurements is touched in this migration, so it is
            // dropped on its own, with all its rows.
            DropTable("Measurement.MemberMeasurements");
        }
        
        /// <summary>
        /// Undoes Up in mirror order. It recreates MemberMeasurements, re-adds the dropped columns,
        /// drops the keys and the Data_Id index, makes Data_Id non-null again, drops the added
        /// columns and ImageCaptures, then rebuilds the index and keys. It restores structure only:
        /// old data is not brought back, and all ImageCaptures rows are deleted.
        /// </summary>
        public override void Down()
        {
            // MemberMeasurements comes back empty, keyed by (InstrId, SessionId), both limited to
            // 128 characters as key columns.
            CreateTable(
                "Measurement.MemberMeasurements",
                c => new
                    {
                        InstrId = c.String(nullable: false, maxLength: 128),
                        SessionId = c.String(nullable: false, maxLength: 128),
                        ParentType = c.Int(nullable: false),
                        FeatureId = c.Int(nullable: false),
                        ID = c.Int(nullable: false),
                        Name = c.String(),
                        Height = c.Double(nullable: false),
                        PhotoMode = c.String(),
                        Azimuth = c.Double(nullable: false),
                        Usage = c.Boolean(nullable: false),
                        Color = c.String(),
                        Db = c.String(),
                        GeoSystem = c.String(),
                        Ellipsoid = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.InstrId, t.SessionId });
            
            // Columns return in reverse order of their removal in Up. Non-null ones, such as
            // Calibrates.ValidityMask, are filled in existing rows with their type's default, not
            // the values they held.
            AddColumn("Measurement.MeasurementResultMatches", "Probability", c => c.Double());
            AddColumn("Measurement.MeasurementResultMatches", "Rank", c => c.Int());
            AddColumn("Measurement.MeasurementResultMatches", "PropertyB", c => c.String());
            AddColumn("Measurement.MeasurementResultMatches", "PropertyA", c => c.String());
            AddColumn("Measurement.Calibrates", "ValidityMask", c => c.Int(nullable: false));
            AddColumn("Measurement.Calibrates", "FactorUnit", c => c.String());
            AddColumn("Measurement.Calibrates", "Factor", c => c.Double(nullable: false));
            AddColumn("Measurement.Calibrates", "Degree", c => c.Int(nullable: false));
            AddColumn("Measurement.Calibrates", "GainUnit", c => c.String());
            AddColumn("Measurement.Calibrates", "Gain", c => c.Double(nullable: false));
            AddColumn("Measurement.Calibrates", "OffsetUnit", c => c.String());
            AddColumn("Measurement.Calibrates", "Offset", c => c.Double(nullable: false));
            AddColumn("Measurement.Calibrates", "PointCount", c => c.Int(nullable: false));
            // Result_Precision and the other non-null result columns get defaults in every
            // existing result; the nullable ones come back as null.
            AddColumn("Measurement.MeasurementResults", "Result_Precision", c => c.Int(nullable: false));
            AddColumn("Measurement.MeasurementResults", "Result_Deviation", c => c.Double());
            AddColumn("Measurement.MeasurementResults", "Result_Maximum", c => c.Double());
            AddColumn("Measurement.MeasurementResults", "Result_Minimum", c => c.Double());
            AddColumn("Measurement.MeasurementResults", "Methods_Description", c => c.String());
            AddColumn("Measurement.MeasurementResults", "Methods_Measurement", c => c.Boolean(nullable: false));
            AddColumn("Measurement.MeasurementResults", "Methods_Name", c => c.String());
            AddColumn("Measurement.MeasurementResults", "Result_Value", c => c.Double());
            AddColumn("Measurement.MeasurementResults", "Result_Text", c => c.String());
            AddColumn("Measurement.MeasurementResults", "Result_Unit", c => c.String());
            AddColumn("Measurement.MeasurementResults", "ProcessedSpectrum_QualityControlReportId", c => c.Int());
            AddColumn("Measurement.MeasurementResults", "Result_ValidityMask", c => c.Int(nullable: false));
            AddColumn("Measurement.MeasurementResults", "DataSource", c => c.String());
            AddColumn("Measurement.MeasurementResults", "Status", c => c.Int(nullable: false));
            AddColumn("Measurement.MeasurementResults", "OriginProcedure", c => c.String());
            AddColumn("Measurement.MeasurementResults", "ProcedureComponentMask", c => c.Int(nullable: false));
            AddColumn("Measurement.MeasurementResults", "OffsetSeconds", c => c.Int(nullable: false));
            // LastModified and DeviceId are non-null, so every existing measurement gets the same
            // default for both.
            AddColumn("Measurement.Measurements", "Comment", c => c.String());
            AddColumn("Measurement.Measurements", "MeasuredAt", c => c.DateTime());
            AddColumn("Measurement.Measurements", "Name", c => c.String());
            AddColumn("Measurement.Measurements", "LastModified", c => c.DateTime(nullable: false));
            AddColumn("Measurement.Measurements", "DeviceId", c => c.Int(nullable: false));
            AddColumn("Measurement.SubstanceGhsPrecautionaries", "AllowedPhrases", c => c.String());
            AddColumn("Measurement.SubstanceGhsPrecautionaries", "RiskPhrase", c => c.String());
            AddColumn("Measurement.SubstanceGhsClassifications", "UpperLimitOnExclusiveBoundary", c => c.String());
            AddColumn("Measurement.SubstanceGhsClassifications", "UpperLimitOnInclusiveBoundary", c => c.String());
            AddColumn("Measurement.SubstanceGhsClassifications", "LowerLimitOnInclusiveBoundary", c => c.String());
            AddColumn("Measurement.SubstanceGhsClassifications", "SortOrder", c => c.Int(nullable: false));
            AddColumn("Measurement.SubstanceGhsClassifications", "LowerLimitOnExclusiveBoundary", c => c.String());
            AddColumn("Measurement.SubstanceGhsClassifications", "ClassificationCategory", c => c.String());
            AddColumn("Measurement.SubstanceGhsClassifications", "GhsClassId", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "ClassificationWarning", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "PropertyWarning", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "SdsDataWarning", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "GhsDataWarning", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "ChosenFinalGhsClassFile", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "ChosenFinalLabelFile", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "CalculatedFinalLabelFile", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "ControlDate", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "ControlledBy", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "CalculatationDate", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "CalculatedBy", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "AdditionalLabelingElements", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "TemplateRevisionDate", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "ProposalVersion", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "JournalName", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "ResidualRiskReportFile", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "PrintedLabelFile", c => c.String());
            AddColumn("Measurement.SubstanceGhsDatas", "CalculatedLabelFile", c => c.String());
            AddColumn("Measurement.SubstanceCustomDatas", "Custom", c => c.String());
            AddColumn("Measurement.SubstanceLanguageSpecificDatas", "Comment", c => c.String());
            AddColumn("Measurement.SubstanceLanguageSpecificDatas", "Synonyms", c => c.String());
            AddColumn("Measurement.SubstanceLanguageSpecificDatas", "DecompositionProducts", c => c.String());
            AddColumn("Measurement.SubstanceLanguageSpecificDatas", "OfficialName", c => c.String());
            // Restored as non-null with no foreign key, so every existing substance row gets the
            // same default id.
            AddColumn("Measurement.SubstanceDatas", "SubstanceLanguageSpecificDataId", c => c.Int(nullable: false));
            AddColumn("Measurement.SubstanceDatas", "NameLanguageSpecificDatas", c => c.String());
            AddColumn("Measurement.SubstanceDatas", "Molecule", c => c.String());
            AddColumn("Measurement.Spectra", "AmpEnergyScale", c => c.Int());
            AddColumn("Measurement.Spectra", "AmpEnergyOffset", c => c.Int());
            AddColumn("Measurement.Spectra", "EnergyOffset", c => c.Int());
            AddColumn("Measurement.Spectra", "ChannelEnergyFitError", c => c.Boolean(nullable: false));
            AddColumn("Measurement.Spectra", "Channel", c => c.Int(nullable: false));
            AddColumn("Measurement.MeasurementDatas", "TemperatureStatusId", c => c.String());
            AddColumn("Measurement.MeasurementDatas", "IntensityCalibrationId", c => c.Int(nullable: false));
            AddColumn("Measurement.MeasurementDatas", "StandardizationAge", c => c.Double());
            // TemperatureSetTimeUtc returns as a non-null datetimeoffset, filled with a default in
            // existing rows.
            AddColumn("Measurement.MeasurementDatas", "TemperatureSetTimeUtc", c => c.DateTimeOffset(nullable: false, precision: 7));
            AddColumn("Measurement.MeasurementDatas", "StatusId", c => c.String());
            AddColumn("Measurement.MeasurementDatas", "ElementCalibrationAge", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "ValidItemsMask", c => c.Int(nullable: false));
            AddColumn("Measurement.MeasurementDatas", "ProcessingSettingsId", c => c.Int());
            AddColumn("Measurement.MeasurementDatas", "TimeSinceStandardizationSeconds", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "TemperatureCelcius", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "RareEarthOxidStandardUrl", c => c.String());
            AddColumn("Measurement.MeasurementDatas", "MeasurementAgeSeconds", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "PercentageValue", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "PercentageUnit", c => c.String());
            AddColumn("Measurement.MeasurementDatas", "Molecule", c => c.String());
            AddColumn("Measurement.MeasurementDatas", "NonNegativeMolarDensity", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "MolarMass", c => c.Double());
            AddColumn("Measurement.MeasurementDatas", "DetectorCalibrationId", c => c.Int(nullable: false));
            AddColumn("Measurement.MeasurementDatas", "ComponentCalibrationId", c => c.Int());
            AddColumn("Measurement.MeasurementDatas", "ComponentCalibrationUrl", c => c.String());
            AddColumn("Measurement.LibraryItems", "Kind", c => c.Int(nullable: false));
            AddColumn("Measurement.LibraryItems", "Name", c => c.String());
            AddColumn("Measurement.LibraryLanguageSpecificDatas", "Comment", c => c.String());
            AddColumn("Measurement.LibraryLanguageSpecificDatas", "Author", c => c.String());
            AddColumn("Measurement.LibraryLanguageSpecificDatas", "Name", c => c.String());
            AddColumn("Measurement.LibraryDatas", "AccessLock", c => c.String());
            AddColumn("Measurement.LibraryDatas", "CreatedBy", c => c.String());
            // ApplicationDomain_Id comes back non-null with no key to any table, holding the
            // default in every row.
            AddColumn("Measurement.LibraryDatas", "ApplicationDomain_Id", c => c.Int(nullable: false));
            AddColumn("Measurement.Libraries", "ItemCount", c => c.Int());
            AddColumn("Measurement.Libraries", "Name", c => c.String());
            AddColumn("Measurement.Libraries", "LastModified", c => c.DateTime());
            AddColumn("Measurement.Libraries", "ImportType", c => c.String());
            // ImportedAt is non-null, so existing libraries get a fixed default instead of an
            // import time.
            AddColumn("Measurement.Libraries", "ImportedAt", c => c.DateTime(nullable: false));
            AddColumn("Measurement.Categories", "Version", c => c.String());
            // Keys are dropped after the old columns return and before Data_Id is altered and the
            // new columns are dropped. This mirrors the rebuild of keys in Up.
            DropForeignKey("Measurement.MeasurementResultMatches", new[] { "MeasurementResult_MeasurementId", "MeasurementResult_MeasurementVersion" }, "Measurement.MeasurementResults");
            DropForeignKey("Measurement.MeasurementResultMatches", new[] { "LibraryItem_Id", "LibraryItem_LibraryId", "LibraryItem_LibraryVersion" }, "Measurement.LibraryItems");
            DropForeignKey("Measurement.MeasurementResults", new[] { "MeasurementId", "MeasurementVersion" }, "Measurement.Measurements");
            DropForeignKey("Measurement.Calibrates", new[] { "MeasurementId", "MeasurementVersion" }, "Measurement.MeasurementResults");
            DropForeignKey("Measurement.Measurements", "MeasurementData_Id", "Measurement.MeasurementDatas");
            DropForeignKey("Measurement.LibraryItemLanguageDatas", "LanguageDataId", "Measurement.SubstanceLanguageSpecificDatas");
            DropForeignKey("Measurement.LibraryItemLanguageDatas", new[] { "LibraryItemId", "LibraryId", "LibraryVersion" }, "Measurement.LibraryItems");
            DropForeignKey("Measurement.SubstanceGhsDatas", "SubstanceLanguageSpecificDataId", "Measurement.SubstanceLanguageSpecificDatas");
            DropForeignKey("Measurement.SubstanceGhsPrecautionaries", "SubstanceGhsData_SubstanceLanguageSpecificDataId", "Measurement.SubstanceGhsDatas");
            DropForeignKey("Measurement.SubstanceGhsClassifications", "SubstanceGhsData_SubstanceLanguageSpecificDataId", "Measurement.SubstanceGhsDatas");
            DropForeignKey("Measurement.SubstanceCustomDatas", "SubstanceLanguageSpecificDataId", "Measurement.SubstanceLanguageSpecificDatas");
            DropForeignKey("Measurement.LibraryItems", "SubstanceData_Id", "Measurement.SubstanceDatas");
            DropForeignKey("Measurement.LibraryItems", "MeasurementData_Id", "Measurement.MeasurementDatas");
            DropForeignKey("Measurement.MeasurementDatas", "ProcessedSpectrum_Id", "Measurement.Spectra");
            DropForeignKey("Measurement.MeasurementDatas", "Foreground_Id", "Measurement.Spectra");
            DropForeignKey("Measurement.MeasurementDatas", "Background_Id", "Measurement.Spectra");
            DropForeignKey("Measurement.LibraryItems", new[] { "LibraryId", "LibraryVersion" }, "Measurement.Libraries");
            DropForeignKey("Measurement.LibraryItemCategories", "CategoryId", "Measurement.Categories");
            DropForeignKey("Measurement.LibraryItemCategories", new[] { "LibraryItemId", "LibraryId", "LibraryVersion" }, "Measurement.LibraryItems");
            DropForeignKey("Measurement.LibraryLanguageDatas", "LanguageDataId", "Measurement.LibraryLanguageSpecificDatas");
            DropForeignKey("Measurement.LibraryLanguageDatas", new[] { "LibraryId", "LibraryVersion" }, "Measurement.Libraries");
            DropForeignKey("Measurement.Libraries", "Data_Id", "Measurement.LibraryDatas");
            // As in Up, the index must go before Data_Id can be altered.
            DropIndex("Measurement.Libraries", new[] { "Data_Id" });
            // Making Data_Id non-null fails while any library row has a null Data_Id, which Up
            // allowed. Such rows need a LibraryDatas row first.
            AlterColumn("Measurement.Libraries", "Data_Id", c => c.Int(nullable: false));
            // Drops the columns Up added, along with whatever they held: states, tags, scores,
            // audit values and the new measurement data are lost.
            DropColumn("Measurement.MeasurementResultMatches", "MixtureCoefficient");
            DropColumn("Measurement.MeasurementResultMatches", "Score");
            DropColumn("Measurement.Calibrates", "NewCalibrationScore");
            DropColumn("Measurement.Calibrates", "NewCalibrationReferencePeaks");
            DropColumn("Measurement.Calibrates", "NewCalibrationLaserWavelength");
            DropColumn("Measurement.Calibrates", "CurrentCalibrationScore");
            DropColumn("Measurement.Calibrates", "CurrentCalibrationReferencePeaks");
            DropColumn("Measurement.Calibrates", "CurrentCalibrationLaserWavelength");
            DropColumn("Measurement.Calibrates", "CalibrateReferencePeaks");
            DropColumn("Measurement.Calibrates", "CalibrationTarget");
            DropColumn("Measurement.Calibrates", "CalibrateDecision");
            DropColumn("Measurement.MeasurementResults", "ErrorCode");
            DropColumn("Measurement.MeasurementResults", "VerifyTarget");
            DropColumn("Measurement.MeasurementResults", "IdentifyMixtureCompoundLimit");
            DropColumn("Measurement.MeasurementResults", "IdentifySingleCompoundLimit");
            DropColumn("Measurement.MeasurementResults", "IsMixture");
            DropColumn("Measurement.MeasurementResults", "ScreenType");
            DropColumn("Measurement.MeasurementResults", "ScreenPassLimit");
            DropColumn("Measurement.MeasurementResults", "LocalLibraryTitle");
            DropColumn("Measurement.MeasurementResults", "LocalLibraryId");
            DropColumn("Measurement.MeasurementResults", "ResultSelectedSolution");
            DropColumn("Measurement.MeasurementResults", "StatusShift");
            DropColumn("Measurement.MeasurementResults", "StatusText");
            DropColumn("Measurement.MeasurementResults", "StatusId");
            DropColumn("Measurement.MeasurementResults", "LibraryIdList");
            DropColumn("Measurement.MeasurementResults", "IdRangeMax");
            DropColumn("Measurement.MeasurementResults", "IdRangeMin");
            DropColumn("Measurement.Measurements", "UpdateCount");
            DropColumn("Measurement.Measurements", "UpdatedBy");
            DropColumn("Measurement.Measurements", "UpdatedDate");
            DropColumn("Measurement.Measurements", "CreatedDate");
            DropColumn("Measurement.Measurements", "State");
            DropColumn("Measurement.Measurements", "Tag");
            DropColumn("Measurement.SubstanceGhsPrecautionaries", "Code");
            DropColumn("Measurement.SubstanceGhsPrecautionaries", "Statement");
            DropColumn("Measurement.SubstanceGhsClassifications", "Code");
            DropColumn("Measurement.SubstanceGhsClassifications", "Statement");
            DropColumn("Measurement.SubstanceGhsClassifications", "SignalWord");
            DropColumn("Measurement.SubstanceGhsClassifications", "Signal");
            DropColumn("Measurement.SubstanceGhsClassifications", "Pictogram");
            DropColumn("Measurement.SubstanceGhsClassifications", "CategoryId");
            DropColumn("Measurement.SubstanceGhsClassifications", "ClassId");
            DropColumn("Measurement.SubstanceGhsDatas", "_16_Other");
            DropColumn("Measurement.SubstanceGhsDatas", "_15_Regulatory");
            DropColumn("Measurement.SubstanceGhsDatas", "_14_Transport");
            DropColumn("Measurement.SubstanceGhsDatas", "_13_Disposal");
            DropColumn("Measurement.SubstanceGhsDatas", "_12_Ecological");
            DropColumn("Measurement.SubstanceGhsDatas", "_11_Toxicological");
            DropColumn("Measurement.SubstanceGhsDatas", "_10_Stability");
            DropColumn("Measurement.SubstanceGhsDatas", "_9_Properties");
            DropColumn("Measurement.SubstanceGhsDatas", "_8_ExposureCtrl");
            DropColumn("Measurement.SubstanceGhsDatas", "_7_Handling");
            DropColumn("Measurement.SubstanceGhsDatas", "_6_Release");
            DropColumn("Measurement.SubstanceGhsDatas", "_5_Fire_Fighting");
            DropColumn("Measurement.SubstanceGhsDatas", "_4_First_Aid");
            DropColumn("Measurement.SubstanceGhsDatas", "_3_Composition");
            DropColumn("Measurement.SubstanceGhsDatas", "_2_Hazards");
            DropColumn("Measurement.SubstanceGhsDatas", "_1_Identification");
            DropColumn("Measurement.SubstanceGhsDatas", "GhsSignalWord");
            DropColumn("Measurement.SubstanceGhsDatas", "GhsVersion");
            DropColumn("Measurement.SubstanceCustomDatas", "Content");
            DropColumn("Measurement.SubstanceLanguageSpecificDatas", "ReferenceUriList");
            DropColumn("Measurement.SubstanceLanguageSpecificDatas", "Notes");
            DropColumn("Measurement.SubstanceLanguageSpecificDatas", "SynonymList");
            DropColumn("Measurement.SubstanceLanguageSpecificDatas", "Name");
            DropColumn("Measurement.SubstanceDatas", "RegulatoryType");
            DropColumn("Measurement.SubstanceDatas", "DataTypes");
            DropColumn("Measurement.SubstanceDatas", "CasList");
            DropColumn("Measurement.Spectra", "FluorescenceStrength");
            DropColumn("Measurement.Spectra", "Snr");
            DropColumn("Measurement.Spectra", "SignalStrength");
            DropColumn("Measurement.Spectra", "IsLicensed");
            DropColumn("Measurement.Spectra", "Type");
            DropColumn("Measurement.MeasurementDatas", "Notes");
            DropColumn("Measurement.MeasurementDatas", "AggregationState");
            DropColumn("Measurement.MeasurementDatas", "XnmPolynomial");
            DropColumn("Measurement.MeasurementDatas", "NistPolynomial");
            DropColumn("Measurement.MeasurementDatas", "TotScanTime");
            DropColumn("Measurement.MeasurementDatas", "Time");
            DropColumn("Measurement.MeasurementDatas", "Spectroscopist");
            DropColumn("Measurement.MeasurementDatas", "RHumidity");
            DropColumn("Measurement.MeasurementDatas", "ExposureMode");
            DropColumn("Measurement.MeasurementDatas", "NoScans");
            DropColumn("Measurement.MeasurementDatas", "NmResolution");
            DropColumn("Measurement.MeasurementDatas", "MwLaserPower");
            DropColumn("Measurement.MeasurementDatas", "Location");
            DropColumn("Measurement.MeasurementDatas", "LaserWavelength");
            DropColumn("Measurement.MeasurementDatas", "KpaPressure");
            DropColumn("Measurement.MeasurementDatas", "Geolocation");
            DropColumn("Measurement.MeasurementDatas", "Cm1Resolution");
            DropColumn("Measurement.MeasurementDatas", "CTemp");
            DropColumn("Measurement.MeasurementDatas", "MeasurementType");
            DropColumn("Measurement.MeasurementDatas", "SessionNo");
            DropColumn("Measurement.LibraryItems", "UpdateCount");
            DropColumn("Measurement.LibraryItems", "UpdatedBy");
            DropColumn("Measurement.LibraryItems", "UpdatedDate");
            DropColumn("Measurement.LibraryItems", "CreatedBy");
            DropColumn("Measurement.LibraryItems", "CreatedDate");
            DropColumn("Measurement.LibraryItems", "State");
            DropColumn("Measurement.LibraryItems", "Tag");
            DropColumn("Measurement.LibraryLanguageSpecificDatas", "Description");
            DropColumn("Measurement.LibraryLanguageSpecificDatas", "Title");
            DropColumn("Measurement.LibraryLanguageSpecificDatas", "Language");
            DropColumn("Measurement.LibraryDatas", "Type");
            DropColumn("Measurement.LibraryDatas", "DataTypes");
            DropColumn("Measurement.LibraryDatas", "DefaultLanguage");
            DropColumn("Measurement.Libraries", "UpdateCount");
            DropColumn("Measurement.Libraries", "UpdatedBy");
            DropColumn("Measurement.Libraries", "UpdatedDate");
            DropColumn("Measurement.Libraries", "CreatedDate");
            DropColumn("Measurement.Libraries", "CheckedOutTo");
            DropColumn("Measurement.Libraries", "State");
            DropColumn("Measurement.Categories", "Name");
            // ImageCaptures is dropped with every capture row. The image blobs at their Path are
            // not touched by this migration.
            DropTable("Measurement.ImageCaptures");
            // The index is rebuilt only after Data_Id is non-null again, and before its key is
            // added at the end.
            CreateIndex("Measurement.Libraries", "Data_Id");
            // These keys name no principal columns, so each points at its principal table's
            // primary key. They are the same twenty-two keys as in Up, with cascade delete on the
            // same seven.
            AddForeignKey("Measurement.LibraryItemLanguageDatas", "LanguageDataId", "Measurement.SubstanceLanguageSpecificDatas", cascadeDelete: true);
            AddForeignKey("Measurement.LibraryItemLanguageDatas", new[] { "LibraryItemId", "LibraryId", "LibraryVersion" }, "Measurement.LibraryItems", cascadeDelete: true);
            AddForeignKey("Measurement.LibraryItemCategories", "CategoryId", "Measurement.Categories", cascadeDelete: true);
            AddForeignKey("Measurement.LibraryItemCategories", new[] { "LibraryItemId", "LibraryId", "LibraryVersion" }, "Measurement.LibraryItems", cascadeDelete: true);
            AddForeignKey("Measurement.LibraryLanguageDatas", "LanguageDataId", "Measurement.LibraryLanguageSpecificDatas", cascadeDelete: true);
            AddForeignKey("Measurement.LibraryLanguageDatas", new[] { "LibraryId", "LibraryVersion" }, "Measurement.Libraries", cascadeDelete: true);
            // Without cascade, deleting a result or library item that a match still references is
            // refused.
            AddForeignKey("Measurement.MeasurementResultMatches", new[] { "MeasurementResult_MeasurementId", "MeasurementResult_MeasurementVersion" }, "Measurement.MeasurementResults");
            AddForeignKey("Measurement.MeasurementResultMatches", new[] { "LibraryItem_Id", "LibraryItem_LibraryId", "LibraryItem_LibraryVersion" }, "Measurement.LibraryItems");
            AddForeignKey("Measurement.Calibrates", new[] { "MeasurementId", "MeasurementVersion" }, "Measurement.MeasurementResults");
            AddForeignKey("Measurement.MeasurementResults", new[] { "MeasurementId", "MeasurementVersion" }, "Measurement.Measurements");
            AddForeignKey("Measurement.Measurements", "MeasurementData_Id", "Measurement.MeasurementDatas");
            AddForeignKey("Measurement.SubstanceGhsPrecautionaries", "SubstanceGhsData_SubstanceLanguageSpecificDataId", "Measurement.SubstanceGhsDatas");
            AddForeignKey("Measurement.SubstanceGhsClassifications", "SubstanceGhsData_SubstanceLanguageSpecificDataId", "Measurement.SubstanceGhsDatas");
            AddForeignKey("Measurement.SubstanceGhsDatas", "SubstanceLanguageSpecificDataId", "Measurement.SubstanceLanguageSpecificDatas");
            AddForeignKey("Measurement.SubstanceCustomDatas", "SubstanceLanguageSpecificDataId", "Measurement.SubstanceLanguageSpecificDatas");
            AddForeignKey("Measurement.MeasurementDatas", "ProcessedSpectrum_Id", "Measurement.Spectra");
            AddForeignKey("Measurement.MeasurementDatas", "Foreground_Id", "Measurement.Spectra");
            AddForeignKey("Measurement.MeasurementDatas", "Background_Id", "Measurement.Spectra");
            AddForeignKey("Measurement.LibraryItems", "SubstanceData_Id", "Measurement.SubstanceDatas");
            AddForeignKey("Measurement.LibraryItems", "MeasurementData_Id", "Measurement.MeasurementDatas");
            // Libraries cascade to their items again, and through them to the item link tables.
            AddForeignKey("Measurement.LibraryItems", new[] { "LibraryId", "LibraryVersion" }, "Measurement.Libraries", cascadeDelete: true);
            // Data_Id's key is added last, after the column is non-null and indexed again.
            AddForeignKey("Measurement.Libraries", "Data_Id", "Measurement.LibraryDatas");
        }
    }
}
