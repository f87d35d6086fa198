/*
 * Writes library exports as indented JSON files: a spectra file with one record per item, a head
 * file with only the library metadata, and a substance file for one language. Each writer builds a
 * DatabaseFileDto, fills records by mapping LibraryItems through AutoMapper and attaching spectrum
 * data decoded from a caller-supplied dictionary of blobs keyed by spectrum data id, and hands it
 * to WriteDatabase. WriteDatabase serialises with a resolver that sorts properties by name,
 * lowercases leading capitals and can drop properties through a filter, which the head file uses
 * to omit the record list. Missing or unreadable spectra are logged, and the record is written
 * without them.
 */
using DorriNo.Common.Autofac;
using DorriNo.Common.Client;
using log4net;
using Newtonsoft.Json;
using MeasurementService.Db.Repositories;
using System.IO.Abstractions;
using System.Collections.Generic;
using MeasurementService.Db.Models;
using MeasurementService.Db.Data;
using System.Linq;
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Serialization;
using System.Globalization;
using MeasurementService.Dto;
using BlobRepositoryService.Client;
using MeasurementService.Models;
using NorviVia.Dto.Measurement;
using MeasurementService.Converters;
using AutoMapper;
using Newtonsoft.Json.Converters;

namespace MeasurementService.Services.Private
{
    /// <summary>
    /// The library export service.
    /// </summary>
    [InstancePerRequest]
    class LibraryExportService : ILibraryExportService
    {
        /// <summary>
        /// Serializer for JSON form.
        /// </summary>
        class OrderedCamelCasePropertyNamesContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// Optional filter.
            /// </summary>
            private readonly IPropertyFilter _propertyFilter;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="propertyFilter">Optional filter.</param>
            internal OrderedCamelCasePropertyNamesContractResolver(IPropertyFilter propertyFilter = null)
            {
                _propertyFilter = propertyFilter;
            }

            /// <inheritdoc />
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                // The base call already runs CreateProperty and ResolvePropertyName, so the sort
                // below works on the camel-cased output names, e.g. dbId before dbVersion
                // regardless of declaration order.
                IList<JsonProperty> list = base.CreateProperties(type, memberSerialization);
                // sort using the current CulturInfo (normally the sort ignores symbols)
                return list.OrderBy(p => p.PropertyName).ToList();
            }

            /// <inheritdoc />
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);

                if (_propertyFilter != null)
                {
                    // The filter is asked per property, not per instance: the lambda ignores the
                    // object and captures the property, so a filtered property is dropped from
                    // every instance of its declaring type.
                    property.ShouldSerialize = instance => _propertyFilter.ShouldSerialize(property);
                }

                return property;
            }

            /// <inheritdoc />
            protected override string ResolvePropertyName(string propertyName)
            {
                // Empty names and names already starting lower-case pass through unchanged, e.g.
                // dbId.
                if (string.IsNullOrEmpty(propertyName) || !char.IsUpper(propertyName[0]))
                {
                    return propertyName;
                }
                // The leading run of capitals is lowered except its last letter when a lower-case
                // letter follows it: DbId gives dbId, URLValue gives urlValue, ID gives id. Once
                // convert turns false it stays false, because it is only recomputed while still
                // true.
                bool convert = true;
                var chars = propertyName.ToCharArray();
                for (int i = 0; i < chars.Length; i++)
                {
                    bool hasNext = (i + 1 < chars.Length);
                    // The first character is always lowered; from the second on, a character is
                    // lowered only if the next one is upper-case, and the last character keeps the
                    // previous decision.
                    if (i > 0 & hasNext && convert)
                    {
                        convert = char.IsUpper(chars[i + 1]);
                    }
                    if (convert)
                    {
                        chars[i] = char.ToLower(chars[i], CultureInfo.InvariantCulture);
                    }
                }
                return new string(chars);
            }
        }

        /// <summary>
        /// Interface to qualify properties for serialization.
        /// </summary>
        private interface IPropertyFilter
        {
            /// <summary>
            /// Called for each property when a filter is given; returning false omits that property
            /// from the output.
            /// </summary>
            bool ShouldSerialize(JsonProperty property);
        }

        /// <summary>
        /// The file system.
        /// </summary>
        private readonly IFileSystem fileSystem;

        /// <summary>
        /// The logger.
        /// </summary>
        private readonly ILog log;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="fileSystem">The file system.</param>
        /// <param name="log">The logger.</param>
        public LibraryExportService(IFileSystem fileSystem, ILog log)
        {
            this.fileSystem = fileSystem;
            this.log = log;
        }

        /// <inheritdoc />
        public void WriteSpectraFile(string dbPath, LibraryWithExtendedInfo library, IList<LibraryItem> items, 
            IDictionary<string, byte[]> blobDictionary)
        {
            // The spectra file starts from the same metadata head as the head file, then adds
            // every item as a record.
            var database = CreateLibraryHead(library);

            // --- write the records
             database.SpectralDb.DbRecords = Mapper.Map<IList<MeasurementV1Dto>>(items.Select((item) =>
             {
                 // Each item is first mapped to FactoryLibraryItemDto with its spectrum and the
                 // library's default language attached, then mapped again to MeasurementV1Dto by
                 // the static AutoMapper Mapper.
                 return LibraryItem2FactoryLibraryItemDto(item, library.Library.Data.DefaultLanguage, blobDictionary);
             }).ToList());
          
            WriteDatabase( dbPath, database);
        }

        /// <inheritdoc />
        public void WriteHeadFile(string dbPath, LibraryWithExtendedInfo library)
        {
            var database = CreateLibraryHead(library);
            // The filter removes dbRecords from SpectralDbDto, so the head file holds only
            // metadata; the spectra file is written without a filter.
            WriteDatabase(dbPath, database, new LibraryHeadPropertyFilter());
        }

        /// <summary>
        /// Creates library meta data object.
        /// </summary>
        /// <param name="library">The library to extract the meta data from.</param>
        /// <returns>The filled out <see cref="DatabaseFileDto"/> as a starting point for spectra and substance file.</returns>
        private DatabaseFileDto CreateLibraryHead(LibraryWithExtendedInfo library)
        {
            // Ids are prefixed by record kind: the spectra database gets 200- plus the library id,
            // e.g. library 17 gives 200-17. The entry count comes from the library's ItemCount,
            // not from any item list.
            var database = new DatabaseFileDto
            {
                SpectralDb = new NorviVia.Dto.Measurement.SpectralDbDto
                {
                    DbId = $"200-{library.Library.Id}",
                    DbVersion = library.Library.Version,
                    DbLanguages = library.Languages.Select(LanguageConverter.ToIndicatorLanguage).ToList(),
                    DbTitle = library.LanguageSpecificData.Title,
                    DbDescription = library.LanguageSpecificData.Description,
                    DbDefaultLanguage = LanguageConverter.ToIndicatorLanguage(library.LibraryData.DefaultLanguage),
                    DbNoEntries = library.ItemCount,
                    DbType = 1, 
                    DbStructVersion = 1,
                    DbEncoding = "UTF-8"
                }
            };

            return database;
        }

        /// <inheritdoc />
        public void WriteSubstanceFile(string dbPath, LibraryWithExtendedInfo library, LibraryWithExtendedInfo libraryLanguages, 
            IList<LibraryItem> items, 
            IDictionary<string, byte[]> blobDictionary)
        {
            // Id, version and default language come from library, while title, description and
            // language come from libraryLanguages. DbNoEntries counts every item passed, including
            // items whose record comes back null and stays in the list as null.
            var database = new DatabaseFileDto
            {
                ActionInfoDb = new ActionInfoDbDto
                {
                    DbId = $"100-{library.Library.Id}",
                    DbVersion = library.Library.Version,
                    DbLanguage = LanguageConverter.ToIndicatorLanguage(libraryLanguages.LanguageSpecificData.Language),
                    DbTitle = libraryLanguages.LanguageSpecificData.Title,
                    DbDescription = libraryLanguages.LanguageSpecificData.Description,
                    DbNoEntries = items.Count,
                    DbType = 1,
                    DbStructVersion = 1,
                    DbEncoding = "UTF-8",
                    DbRecords = items.Select(item => CreateSubstanceRecord(item,
                        blobDictionary,
                        libraryLanguages.LanguageSpecificData.Language,
                        library.LibraryData.DefaultLanguage)).ToList()
                }
            };

            WriteDatabase(dbPath, database);
        }

        /// <summary>
        /// Converts a <see cref="LibraryItem"/> to a <see cref="FactoryLibraryItemDto"/>.
        /// </summary>
        /// <param name="libraryItem">The item from the database.</param>
        /// <param name="defaultLanguage">The new default language.</param>
        /// <param name="blobDictionary">The spectra for each <see cref="Spectrum"/>.</param>
        /// <returns>The special <see cref="FactoryLibraryItemDto"/>.</returns>
        private FactoryLibraryItemDto LibraryItem2FactoryLibraryItemDto(LibraryItem libraryItem, string defaultLanguage,
            IDictionary<string, byte[]> blobDictionary)
        {
            // This id is the key into blobDictionary.
            string spectrumDataId = libraryItem.MeasurementData.ProcessedSpectrum.SpectrumDataId;
            var item = Mapper.Map<FactoryLibraryItemDto>(libraryItem);
            // The caller's default language replaces whatever the mapping produced.
            item.DefaultLanguage = defaultLanguage;

            // Spectrum problems do not stop the export: a missing key or an unreadable blob is
            // logged, and the item is returned without spectrum data.
            try
            {
                if (!blobDictionary.ContainsKey(spectrumDataId))
                {
                    log.Error($"Spectra is missing for {spectrumDataId}");
                    return item;
                }

                // The blob bytes are converted to SpectrumDataDto, and its JCamp lines, peak
                // amplitudes and peak positions are copied onto the mapped item.
                var spectrumData = BlobRepositoryClient.ToObject<SpectrumDataDto>(blobDictionary[spectrumDataId]);
                item.MeasurementData.ProcessedSpectrum.Data = spectrumData.JCampData.ToList();
                item.MeasurementData.ProcessedSpectrum.PeakAmplitudes = spectrumData.PeakAmplitudes;
                item.MeasurementData.ProcessedSpectrum.PeakPositions = spectrumData.PeakPositions;
            }
            catch (Exception e)
            {
                // E.g. null JCamp data throws in ToList before anything is copied, so the item is
                // returned without its spectrum.
                log.Error($"Could not read spectra {spectrumDataId}", e);
            }

            return item;
        }

        /// <summary>
        /// Creates a <see cref="SubstanceInformationRecordV1Dto"/> from the given <see cref="FactoryLibraryItemDto"/>.
        /// </summary>
        /// <param name="libraryItem">The item from database.</param>
        /// <param name="blobDictionary">The spectra for each item.</param>
        /// <param name="language">The language to extract the <see cref="SubstanceInformationRecordV1Dto"/> for.</param>
        /// <param name="defaultLanguage">The new default language.</param>
        /// <returns>The <see cref="SubstanceInformationRecordV1Dto"/> for the given <paramref name="language"/>.</returns>
        private SubstanceInformationRecordV1Dto CreateSubstanceRecord(LibraryItem libraryItem, IDictionary<string, byte[]> blobDictionary, string language, string defaultLanguage)
        {
            // Builds the same FactoryLibraryItemDto as the spectra file, so id, version and
            // categories match across both files.
            var item = LibraryItem2FactoryLibraryItemDto(libraryItem, defaultLanguage, blobDictionary);
            // Picks one substance entry by preference: the requested language, else the default
            // language, else the first entry in list order. With de, en and fr, language fr and
            // default en, fr wins; with only de and it, de is taken as first.
            var substanceData = item.SubstanceData.OrderByDescending(sd => sd.Language == language)
                .ThenByDescending(sd => sd.Language == defaultLanguage)
                .FirstOrDefault();
            // Null only when the item has no substance entries at all.
            if (substanceData == null)
            {
                log.Warn($"Substance {item.Id} is NULL for language {language}.");
                return null;
            }

            var substanceInformation = Mapper.Map<SubstanceInformationRecordV1Dto>(substanceData);
            // Entry ids use the 101- prefix and reference the spectra entry through 201-, e.g.
            // item 42 gives 101-42 and references 201-42.
            substanceInformation.EntryId = $"101-{item.Id}";
            substanceInformation.EntryVersion = item.LibraryVersion;
            substanceInformation.EntrySubstanceBasicInfo.EntrySpectraIdList = new List<string> { $"201-{item.Id}" };
            substanceInformation.EntrySubstanceBasicInfo.EntryCategoryList = item.CategoryIds;

            return substanceInformation;
        }

        /// <summary>
        /// Write JSON fully formatted with line feeds, indents and 'camelCase'.
        /// </summary>
        /// <param name="dbPath">Full path for result file.</param>
        /// <param name="database">The source object.</param>
        /// <param name="propertyFilter">Optional for writing partial files.</param>
        private void WriteDatabase(string dbPath, DatabaseFileDto database, IPropertyFilter propertyFilter = null)
        {
            log.Info($"Writing file {dbPath}...");

            // CreateText through the injected file system creates or overwrites dbPath; both
            // writers are disposed when serialisation ends, which flushes the text.
            using (var sw = fileSystem.File.CreateText(dbPath))
            using (JsonWriter writer = new JsonTextWriter(sw))
            {
                writer.Formatting = Formatting.Indented;
                // A new resolver is built for each write because it carries the optional filter.
                var serializer = new JsonSerializer
                {
                    ContractResolver = new OrderedCamelCasePropertyNamesContractResolver(propertyFilter)
                };
                // Enums are written as their names rather than numbers.
                serializer.Converters.Add(new StringEnumConverter());
                serializer.Serialize(writer, database);
            }
        }

        /// <summary>
        /// Checks unwanted properties which will not be serialized.
        /// </summary>
        private class LibraryHeadPropertyFilter : IPropertyFilter
        {
            /// <inheritdoc />
            public bool ShouldSerialize(JsonProperty property)
            {
                // The check uses the resolved camel-case name dbRecords, because
                // ResolvePropertyName has already run, and is limited to SpectralDbDto, so
                // ActionInfoDbDto records are unaffected.
                if (property.DeclaringType == typeof(NorviVia.Dto.Measurement.SpectralDbDto) && property.PropertyName == "dbRecords")
                {
                    return false;
                }
                return true;
            }
        }
    }
}
