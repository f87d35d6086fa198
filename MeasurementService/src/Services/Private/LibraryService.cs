/*
 * Manages versioned libraries of spectral items and the items in them. Reads go through library
 * and item repositories obtained per AccessMode. Adding, copying, removing and updating items
 * first fetch the draft version through GetCheckedOutLibrary, which requires that draft to be
 * checked out to the calling user. Item rows belong to a library version: a change to an item that
 * came from an older version becomes a new row or a deleted marker in the draft version, while the
 * older row stays. Library-level changes such as a new version or a removal are likewise stored as
 * new Library rows. Most changes are recorded into the current audit entry, when one is open,
 * through AuditLibrary and AuditLibraryItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using AuditLogService.Extensions;
using DorriNo.Common;
using DorriNo.Common.Audit;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using KellermanSoftware.CompareNetObjects;
using log4net;
using MeasurementService.Db.Data;
using MeasurementService.Db.Models;
using MeasurementService.Db.Repositories;
using MeasurementService.Dto;
using MeasurementService.Services;
using LibraryState = MeasurementService.Db.Data.LibraryState;
using LibraryItemState = MeasurementService.Db.Data.LibraryItemState;
using SubstanceDataType = MeasurementService.Db.Data.SubstanceDataType;

namespace MeasurementService.Services.Private
{
    [InstancePerRequest]
    internal class LibraryService : ILibraryService
    {
        /// <summary>
        /// Factory that yields a library repository for a given access mode; query methods pass
        /// ReadOnly or the caller's mode, and every method that writes asks for ReadWrite.
        /// </summary>
        private readonly Func<AccessMode, ILibraryRepository> libraryRepositoryProvider;
        /// <summary>
        /// Same kind of factory for item repositories; each method calls it afresh rather than
        /// holding a repository across calls.
        /// </summary>
        private readonly Func<AccessMode, ILibraryItemRepository> libraryItemRepositoryProvider;
        private readonly ILog log;
        /// <summary>
        /// Used only when building items from measurements, to load the measurement and its match
        /// result.
        /// </summary>
        private readonly IMeasurementService measurementService;
        /// <summary>
        /// Used only to copy spec store items to the tenant before they are looked up and added to
        /// a library.
        /// </summary>
        private readonly ISpecStoreService specStoreService;
        /// <summary>
        /// Audit sink; its Entry may be null, in which case both audit helpers record nothing
        /// because of the null-conditional call.
        /// </summary>
        private readonly IAuditContext _auditContext;

        public LibraryService(
            Func<AccessMode, ILibraryRepository> libraryRepositoryProvider,
            Func<AccessMode, ILibraryItemRepository> libraryItemRepositoryProvider,
            ILog log,
            IMeasurementService measurementService,
            ISpecStoreService specStoreService,
            IAuditContext auditContext)
        {
            this.libraryRepositoryProvider = libraryRepositoryProvider;
            this.libraryItemRepositoryProvider = libraryItemRepositoryProvider;
            this.log = log;
            this.measurementService = measurementService;
            this.specStoreService = specStoreService;
            _auditContext = auditContext;
        }

        /// <summary>
        /// Records the library under the Library entity type with its version, using the state name
        /// as the operation, so a draft is logged as "Draft".
        /// </summary>
        private void AuditLibrary(Library library)
        {
            _auditContext.Entry?.AddEntity(AuditLogService.Db.Data.Entity.Types.Library, library.Id,
                version: library.Version, operation: library.State.ToString(), modelObject: library);
        }

        /// <summary>
        /// Records the item with its state name as the operation; unlike AuditLibrary, no version
        /// is passed.
        /// </summary>
        private void AuditLibraryItem(LibraryItem libraryItem)
        {
            _auditContext.Entry?.AddEntity(AuditLogService.Db.Data.Entity.Types.LibraryItem, libraryItem.Id,
                operation: libraryItem.State.ToString(), modelObject: libraryItem);
        }

        /// <summary>
        /// Uses the same repository query as LibraryItemExists, so an item this returns null for is
        /// also reported as not existing.
        /// </summary>
        public LibraryItem GetLibraryItem(string libraryItemId, string libraryId, int libraryVersion, AccessMode accessMode)
        {
            return this.libraryItemRepositoryProvider(accessMode).GetLibraryItemCreatedInVersion(libraryId, libraryVersion,
                libraryItemId);
        }

        public LibraryItem GetLibraryItemWithData(string libraryItemId, string libraryId, int libraryVersion, AccessMode accessMode)
        {
            return this.libraryItemRepositoryProvider(accessMode).GetLibraryItemWithData(libraryId, libraryVersion, libraryItemId);
        }

        public bool LibraryItemExists(string libraryItemId, string libraryId, int libraryVersion, AccessMode accessMode)
        {
            return this.libraryItemRepositoryProvider(accessMode).GetLibraryItemCreatedInVersion(libraryId, libraryVersion,
                libraryItemId) != null;
        }

        /// <summary>
        /// ToList runs the query before returning, so the caller receives a materialized list
        /// rather than a deferred query.
        /// </summary>
        public IEnumerable<LibraryItemWithLanguage> GetLibraryItems(string libraryId, int libraryVersion, string language)
        {
            return this.libraryItemRepositoryProvider(AccessMode.ReadOnly).GetLibraryItems(libraryId, libraryVersion, language).ToList();
        }

        /// <summary>
        /// Without pagination the repository sequence is returned as is; with it the items are
        /// sorted by Id before the page is cut, giving a stable order across pages.
        /// </summary>
        public IEnumerable<LibraryItem> GetLibraryItems(string libraryId, int libraryVersion,
            PaginationParameters pagination = null)
        {
            var libraryItems =
                this.libraryItemRepositoryProvider(AccessMode.ReadOnly).GetLibraryItemsWithData(libraryId, libraryVersion);
            if (pagination != null)
            {
                // Example: FromIndex 20 and Length 10 return the 21st to 30th items in Id order;
                // an index past the end yields an empty sequence.
                libraryItems = libraryItems
                    .OrderBy(i => i.Id)
                    .Skip(pagination.FromIndex)
                    .Take(pagination.Length);
            }
            return libraryItems;
        }

        public IEnumerable<LibrarySearchItemDto> GetLibraryItemsMatching(string search, string language)
        {
            return this.libraryItemRepositoryProvider(AccessMode.ReadOnly).GetLibraryItemsMatching(search, language);
        }

        /// <summary>
        /// Copies substance data (CAS list, data types, language texts) from a source item onto an
        /// item of the user's checked-out draft library, keeping the target's measurement data. Any
        /// exception inside, including the not-found and checkout checks, makes it return false
        /// instead of throwing.
        /// </summary>
        public bool CopyFrom(
            string libraryId,
            int? libraryVersion,
            string libraryItemId,
            string copyLibraryId,
            int? copyLibraryVersion,
            string copyLibraryItemId,
            string userName)
        {
            // The ReadWrite repository is fetched before the try block, so a failure here
            // propagates instead of becoming false.
            ILibraryItemRepository repo = this.libraryItemRepositoryProvider(AccessMode.ReadWrite);
            try
            {
                var library = this.GetCheckedOutLibrary(libraryId, userName);
                if (library == null)
                {
                    throw new ItemNotFoundException($"The library {library.Id} could not be found.");
                }
                // A null version becomes 0 through GetValueOrDefault before it reaches the
                // repository.
                LibraryItem toLibraryItem = repo.GetLibraryItemWithData(libraryId, libraryVersion.GetValueOrDefault(), libraryItemId);
                if (toLibraryItem == null)
                {
                    throw new ItemNotFoundException($"The library item {toLibraryItem.Id} could not be found.");
                }
                LibraryItem copyLibraryItem = repo.GetLibraryItemWithData(copyLibraryId, copyLibraryVersion.GetValueOrDefault(), copyLibraryItemId);
                if (copyLibraryItem == null)
                {
                    throw new ItemNotFoundException($"The library item {toLibraryItem.Id} could not be found.");
                }

                if (toLibraryItem.LibraryVersion < library.Version) // We won't update the version in existing mirror item
                {
                    // Builds a new row at the draft version: identity, categories, licensing, tag
                    // and measurement fields from the target, CAS list, data types and regulatory
                    // type from the source, and every source language copied into fresh objects by
                    // GetLanguageData.
                    LibraryItem newItem = new LibraryItem
                    {
                        Id = toLibraryItem.Id,
                        Categories = toLibraryItem.Categories,
                        IsLicensed = toLibraryItem.IsLicensed,
                        LibraryVersion = library.Version,
                        State = LibraryItemState.Default,
                        Tag = toLibraryItem.Tag,
                        SubstanceData = new SubstanceData
                        {
                            CasList = copyLibraryItem.SubstanceData.CasList,
                            DataTypes = copyLibraryItem.SubstanceData.DataTypes,
                            RegulatoryType = copyLibraryItem.SubstanceData.RegulatoryType,
                        },
                        MeasurementData = new MeasurementData
                        {
                            AggregationState = toLibraryItem.MeasurementData.AggregationState,
                            Background = toLibraryItem.MeasurementData.Background,
                            Cm1Resolution = toLibraryItem.MeasurementData.Cm1Resolution,
                            CTemp = toLibraryItem.MeasurementData.CTemp,
                            DeviceId = toLibraryItem.MeasurementData.DeviceId,
                            DeviceSerialNumber = toLibraryItem.MeasurementData.DeviceSerialNumber,
                            ExposureMode = toLibraryItem.MeasurementData.ExposureMode,
                            Foreground = toLibraryItem.MeasurementData.Foreground,
                            Geolocation = toLibraryItem.MeasurementData.Geolocation,
                            KpaPressure = toLibraryItem.MeasurementData.KpaPressure,
                            LaserWavelength = toLibraryItem.MeasurementData.LaserWavelength,
                            Location = toLibraryItem.MeasurementData.Location,
                            MeasurementType = toLibraryItem.MeasurementData.MeasurementType,
                            MwLaserPower = toLibraryItem.MeasurementData.MwLaserPower,
                            NistPolynomial = toLibraryItem.MeasurementData.NistPolynomial,
                            NmResolution = toLibraryItem.MeasurementData.NmResolution,
                            NoScans = toLibraryItem.MeasurementData.NoScans,
                            Notes = toLibraryItem.MeasurementData.Notes,
                            ProcessedSpectrum = toLibraryItem.MeasurementData.ProcessedSpectrum,
                            RHumidity = toLibraryItem.MeasurementData.RHumidity,
                            SessionNo = toLibraryItem.MeasurementData.SessionNo,
                            Spectroscopist = toLibraryItem.MeasurementData.Spectroscopist,
                            Time = toLibraryItem.MeasurementData.Time,
                            TotScanTime = toLibraryItem.MeasurementData.TotScanTime,
                            XnmPolynomial = toLibraryItem.MeasurementData.XnmPolynomial,
                        },
                        SubstanceLanguageSpecificData = copyLibraryItem.SubstanceLanguageSpecificData.Select(slsd =>
                            GetLanguageData(null, slsd)).ToList()
                    }; // Create a new item containing all data

                    // Attached through the library's item collection, the same way the other add
                    // paths attach new items, rather than through repo.Add.
                    library.LibraryItems.Add(newItem);
                }
                else
                {
                    // In this branch only CasList and DataTypes are taken from the source; the
                    // target's RegulatoryType stays as it was.
                    toLibraryItem.SubstanceData.CasList = copyLibraryItem.SubstanceData.CasList;
                    toLibraryItem.SubstanceData.DataTypes = copyLibraryItem.SubstanceData.DataTypes;
                    // Only languages the target already has are refreshed; a source language the
                    // target lacks is not added. GetLanguageData writes into the passed object, so
                    // the change lands in the target's own list.
                    foreach (var lang in toLibraryItem.SubstanceLanguageSpecificData)
                    {
                        var copyLang = copyLibraryItem.SubstanceLanguageSpecificData.FirstOrDefault((ltc) => ltc.Language == lang.Language);
                        var toLang = GetLanguageData(lang, copyLang);
                    }
                    // The in-place branch saves through repo.Update and audits library and item;
                    // the new-row branch above relies on the library collection instead.
                    repo.Update(toLibraryItem);
                    this.AuditLibrary(library);
                    this.AuditLibraryItem(toLibraryItem);
                }
            }
            catch
            {
                // Every failure collapses to false, so callers learn only that the copy did not
                // happen, not why.
                return false;
            }

            return true;

        }

        /// <summary>
        /// Copies one language's substance texts from copy into language, creating a fresh object
        /// when language is null, and returns the object written to. Custom and GHS data are only
        /// touched when the source has them, so a source without them leaves the target's existing
        /// ones in place.
        /// </summary>
        private static SubstanceLanguageSpecificData GetLanguageData(SubstanceLanguageSpecificData language, SubstanceLanguageSpecificData copy)
        {
            if (language == null)
            {
                language = new SubstanceLanguageSpecificData();
            }
            // Plain values and collections are assigned straight from the source, overwriting
            // whatever the target held.
            language.Language = copy.Language;
            language.Name = copy.Name;
            language.Notes = copy.Notes;
            language.ReferenceUriList = copy.ReferenceUriList;
            language.SynonymList = copy.SynonymList;
            // A missing target CustomData is created on demand so only its Content needs copying.
            if (copy.CustomData != null)
            {
                if (language.CustomData == null)
                {
                    language.CustomData = new SubstanceCustomData();
                }
                language.CustomData.Content = copy.CustomData.Content;
            }
            if (copy.GhsData != null)
            {
                if (language.GhsData == null)
                {
                    language.GhsData = new SubstanceGhsData();
                }
                if (copy.GhsData.GhsClassification != null)
                {
                    // A non-empty existing list is cleared before the replacement list is
                    // assigned, so the old entries are emptied as well as detached.
                    if (language.GhsData.GhsClassification?.Any() == true)
                    {
                        language.GhsData.GhsClassification.Clear();
                    }
                    // Each classification is rebuilt as a new object with the seven fields copied,
                    // so the target never holds the source's classification instances.
                    language.GhsData.GhsClassification = copy.GhsData.GhsClassification.Select(c => new SubstanceGhsClassification
                    {
                        CategoryId = c.CategoryId,
                        ClassId = c.ClassId,
                        Code = c.Code,
                        Pictogram = c.Pictogram,
                        Signal = c.Signal,
                        SignalWord = c.SignalWord,
                        Statement = c.Statement
                    }).ToList();
                }
                if (copy.GhsData.GhsPrecautionary != null)
                {
                    if (language.GhsData.GhsPrecautionary?.Any() == true)
                    {
                        language.GhsData.GhsPrecautionary.Clear();
                    }
                    // Precautionary entries are rebuilt the same way, copying only Code and
                    // Statement.
                    language.GhsData.GhsPrecautionary = copy.GhsData.GhsPrecautionary.Select(p => new SubstanceGhsPrecautionary
                    {
                        Code = p.Code,
                        Statement = p.Statement
                    }).ToList();
                }

                // The signal word, version and the sixteen numbered sections are copied field by
                // field, replacing the target's values even when the source's are null.
                language.GhsData.GhsSignalWord = copy.GhsData.GhsSignalWord;
                language.GhsData.GhsVersion = copy.GhsData.GhsVersion;
                language.GhsData._1_Identification = copy.GhsData._1_Identification;
                language.GhsData._2_Hazards = copy.GhsData._2_Hazards;
                language.GhsData._3_Composition = copy.GhsData._3_Composition;
                language.GhsData._4_First_Aid = copy.GhsData._4_First_Aid;
                language.GhsData._5_Fire_Fighting = copy.GhsData._5_Fire_Fighting;
                language.GhsData._6_Release = copy.GhsData._6_Release;
                language.GhsData._7_Handling = copy.GhsData._7_Handling;
                language.GhsData._8_ExposureCtrl = copy.GhsData._8_ExposureCtrl;
                language.GhsData._9_Properties = copy.GhsData._9_Properties;
                language.GhsData._10_Stability = copy.GhsData._10_Stability;
                language.GhsData._11_Toxicological = copy.GhsData._11_Toxicological;
                language.GhsData._12_Ecological = copy.GhsData._12_Ecological;
                language.GhsData._13_Disposal = copy.GhsData._13_Disposal;
                language.GhsData._14_Transport = copy.GhsData._14_Transport;
                language.GhsData._15_Regulatory = copy.GhsData._15_Regulatory;
                language.GhsData._16_Other = copy.GhsData._16_Other;
            }
            return language;
        }

        public LibraryItemWithLanguage GetLibraryItem(string libraryItemId, string libraryId, int libraryVersion, string language)
        {
            return this.libraryItemRepositoryProvider(AccessMode.ReadOnly).GetLibraryItem(libraryId, libraryVersion,
                libraryItemId, language);
        }

        /// <summary>
        /// Adds an item to the mirror library whose id and version are taken from the item itself,
        /// creating that mirror version when it does not exist. Mirrors and ordinary libraries
        /// never mix: both a non-mirror library under the same id and an existing non-mirror
        /// version make it throw InvalidStateException.
        /// </summary>
        public void AddMirroredLibraryItem(LibraryItem libraryItem, string userName)
        {
            var libraryRepository = this.libraryRepositoryProvider(AccessMode.ReadWrite);
            var library = libraryRepository.Get(libraryItem.LibraryId, libraryItem.LibraryVersion);

            if (library == null)
            {
                // Looks the library up by id alone to learn whether any library under this id
                // exists; only an existing non-mirror one blocks creation.
                var oldMirrorLibrary = libraryRepository.Get(libraryItem.LibraryId);
                if (oldMirrorLibrary != null && !oldMirrorLibrary.State.HasFlag(LibraryState.Mirror))
                {
                    throw new InvalidStateException("Can't create mirror library when a non-mirror library exists with a different version.");
                }

                // The new mirror starts with an empty item list so the item can be added below.
                library = new Library
                {
                    Id = libraryItem.LibraryId,
                    Version = libraryItem.LibraryVersion,
                    State = LibraryState.Mirror,
                    LibraryItems = new List<LibraryItem>()
                };
                // For a new mirror the Library is added through the repository; for an existing
                // one the item is only attached to its collection.
                libraryRepository.Add(library);
            }
            else if (!library.State.HasFlag(LibraryState.Mirror))
            {
                throw new InvalidStateException("Can't add mirrored library items to an existing library.");
            }

            library.LibraryItems.Add(libraryItem);
            this.AuditLibrary(library);
            this.AuditLibraryItem(libraryItem);
        }

        public Library GetLibrary(string libraryId, int libraryVersion, AccessMode accessMode)
        {
            return this.libraryRepositoryProvider(accessMode).Get(libraryId, libraryVersion);
        }

        public LibraryVersions GetLibraryVersions(string libraryId, string userName)
        {
            return this.libraryRepositoryProvider(AccessMode.ReadOnly).GetVersions(libraryId, userName);
        }

        public IEnumerable<string> GetLicensedItemIds(string libraryId, int libraryVersion)
        {
            return this.libraryItemRepositoryProvider(AccessMode.ReadOnly).GetLicensedItemIds(libraryId, libraryVersion);
        }

        /// <summary>
        /// Returns null when no item matches; a found item with no MeasurementData would throw on
        /// the property access.
        /// </summary>
        public Spectrum GetProcessedSpectrum(string libraryItemId, string libraryId, int libraryVersion)
        {
            var libraryItem = this.libraryItemRepositoryProvider(AccessMode.ReadOnly)
                .GetLibraryItemWithData(libraryId, libraryVersion, libraryItemId);
            return libraryItem?.MeasurementData.ProcessedSpectrum;
        }


        /// <summary>
        /// Removes a library by adding a new version in the Deleted state numbered by
        /// GetNextVersionNo, so the earlier versions remain stored. Throws ItemNotFoundException
        /// when no library exists under the id.
        /// </summary>
        public void RemoveLibrary(string libraryId, string userName)
        {
            var libraryRepo = this.libraryRepositoryProvider(AccessMode.ReadWrite);

            if (libraryRepo.Get(libraryId) == null)
            {
                throw new ItemNotFoundException($"The library {libraryId} could not be found.");
            }

            // The deleted version carries no data, languages or items, only id, version number and
            // state.
            var library = new Library
            {
                Id = libraryId,
                Version = libraryRepo.GetNextVersionNo(libraryId),
                State = LibraryState.Deleted
            };
            libraryRepo.Add(library, userName);

            this.AuditLibrary(library);
        }

        /// <summary>
        /// Copies background, foreground and processed spectrum from each given item onto every
        /// draft item with the same id. Other measurement fields are untouched, and ids with no
        /// draft items are only logged as a warning.
        /// </summary>
        public void UpdateSpectra(IEnumerable<LibraryItem> updateLibraryItems)
        {
            var libraryItemRepository = this.libraryItemRepositoryProvider(AccessMode.ReadWrite);
            foreach (var updateLibraryItem in updateLibraryItems)
            {
                // Draft items are looked up by item id alone, so one update can change items in
                // more than one library.
                var draftItems = libraryItemRepository.GetDraftLibraryItems(updateLibraryItem.Id).ToList();
                if (draftItems.Count > 0)
                {
                    this.log.Info($"Updating spectra for {draftItems.Count} items with id {updateLibraryItem.Id}");
                    foreach (var item in draftItems)
                    {
                        // The three spectrum fields are assigned on the fetched entities; nothing
                        // is saved through the repository here.
                        item.MeasurementData.Background = updateLibraryItem.MeasurementData.Background;
                        item.MeasurementData.Foreground = updateLibraryItem.MeasurementData.Foreground;
                        item.MeasurementData.ProcessedSpectrum = updateLibraryItem.MeasurementData.ProcessedSpectrum;
                        this.AuditLibrary(item.Library);
                        this.AuditLibraryItem(item);
                    }
                }
                else
                {
                    this.log.Warn($"Can not update spectra for items with id {updateLibraryItem.Id}. No checked out items found.");
                }
            }
        }

        public int GetLatestVersionNoOfLibrary(string libraryId, string userName, AccessMode accessMode)
        {
            return this.libraryRepositoryProvider(accessMode).GetLatestVersionNo(libraryId, userName);
        }

        public LibraryWithExtendedInfo GetLibrary(string libraryId, int libraryVersion, string language, string userName, AccessMode accessMode)
        {
            return this.libraryRepositoryProvider(accessMode).GetWithExtendedInfo(libraryId, libraryVersion, language, userName);
        }

        /// <summary>
        /// Returns a library for display, or null when there is no version or when the version is a
        /// mirror. A null version is replaced by the latest version number for this user.
        /// </summary>
        public LibraryWithExtendedInfo GetLibrary(string libraryId, int? libraryVersion, string language, string userName)
        {
            if (libraryVersion == null)
            {
                libraryVersion = this.GetLatestVersionNoOfLibrary(libraryId, userName, AccessMode.ReadOnly);
                // 0 is the value treated as having no version at all, so no library lookup
                // follows.
                if (libraryVersion == 0)
                {
                    return null;
                }
            }
            var library = this.GetLibrary(libraryId, libraryVersion.Value, language, userName, AccessMode.ReadOnly);

            // The comparison is an exact match with Mirror, so a state that combines Mirror with
            // other flags is returned.
            if (library == null || library.Library.State == LibraryState.Mirror)
            {
                return null;
            }
            return library;
        }


        public IList<string> GetLibraryLanguages(string libraryId, int libraryVersion, string userName, AccessMode accessMode)
        {
            return this.libraryRepositoryProvider(accessMode).GetLanguages(libraryId, libraryVersion, userName);
        }

        /// <summary>
        /// Stores the library as given, without setting id, version or state, and returns its id.
        /// </summary>
        public string AddLibrary(Library library, string userName)
        {
            this.libraryRepositoryProvider(AccessMode.ReadWrite).Add(library, userName);
            this.AuditLibrary(library);
            return library.Id;
        }

        /// <summary>
        /// Creates version 1 of a new library as a draft checked out to the creator; the id is
        /// "000-" followed by a new GUID in its default hyphenated form, overwriting any id on the
        /// input.
        /// </summary>
        public string CreateLibrary(Library library, string userName)
        {
            library.Id = $"000-{Guid.NewGuid()}";
            library.Version = 1;
            library.State = LibraryState.Draft;
            library.CheckedOutTo = userName;
            this.libraryRepositoryProvider(AccessMode.ReadWrite).Add(library, userName);
            this.AuditLibrary(library);
            return library.Id;
        }

        /// <summary>
        /// Merges edits into the stored version with the same id and version: the shared Data and
        /// each changed language entry are replaced, while version, state and checkout always keep
        /// their stored values. Throws ItemNotFoundException when that version does not exist.
        /// </summary>
        public void UpdateLibrary(Library library, string userName)
        {
            var library2 = this.GetLibrary(library.Id, library.Version, AccessMode.ReadWrite);
            if (library2 == null)
            {
                throw new ItemNotFoundException($"The library {library.Id} could not be found.");
            }

            var repo = this.libraryRepositoryProvider(AccessMode.ReadWrite);
            // Copying these three fields onto the incoming object means a caller cannot change
            // version, state or checkout through this method.
            library.Version = library2.Version;
            library.State = library2.State;
            library.CheckedOutTo = library2.CheckedOutTo;

            var existing = library2.LanguageSpecificData;
            var newData = library.LanguageSpecificData;
            // Compares content only: runtime types are ignored, as are members with the Key or
            // IgnoreCompare attribute and the four created/updated audit fields, so a change in
            // those alone does not count as a difference.
            CompareLogic compareLogic = new CompareLogic(new ComparisonConfig
            {
                IgnoreObjectTypes = true,
                AttributesToIgnore = { typeof(System.ComponentModel.DataAnnotations.KeyAttribute), typeof(DorriNo.Common.IgnoreCompareAttribute) },
                MembersToIgnore = { nameof(BaseModel.CreatedDate), nameof(BaseModel.CreatedBy), nameof(BaseModel.UpdatedDate), nameof(BaseModel.UpdatedBy) }
            });

            var compareResult = compareLogic.Compare(library.Data, library2.Data);
            if (!compareResult.AreEqual)
            {
                log.Debug($"Data is updated. Differences: {compareResult.DifferencesString}");
                // The stored object takes the incoming Data only when the content differs;
                // otherwise the stored instance is kept.
                library2.Data = library.Data;
            }
            else
            {
                log.Debug($"Data is unchanged.");
            }

            // A language new to the library finds no stored match, compares unequal against null
            // and is added; stored languages missing from the input are kept, never removed.
            foreach (var languageData in newData)
            {
                var languageData2 = existing.FirstOrDefault(ex => ex.Language == languageData.Language);
                compareResult = compareLogic.Compare(languageData, languageData2);
                if (!compareResult.AreEqual)
                {
                    log.Debug($"Language Data in {languageData.Language} is updated. Differences: {compareResult.DifferencesString}");
                    if (languageData2 != null)
                    {
                        // The stored entry is swapped for the incoming object rather than updated
                        // field by field.
                        library2.LanguageSpecificData.Remove(languageData2);
                    }
                    library2.LanguageSpecificData.Add(languageData);
                }
                else
                {
                    log.Debug($"Language Data in {languageData.Language} is unchanged.");
                }
            }

            // Both the merged stored library and the incoming one are passed to the repository and
            // both are audited.
            repo.Update(library2, library, userName);
            this.AuditLibrary(library2);
            this.AuditLibrary(library);
        }

        /// <summary>
        /// Opens a new draft version copied from the library returned by repo.Get(libraryId),
        /// checked out to the user, and returns its number. It refuses when a draft checked out to
        /// someone already exists, and throws ItemNotFoundException when no library exists.
        /// </summary>
        public int AddNewVersionOfLibrary(string libraryId, string userName)
        {
            var repo = this.libraryRepositoryProvider(AccessMode.ReadWrite);

            // A draft whose CheckedOutTo is null does not block a new version; only an existing
            // checkout does.
            var c = repo.Get(libraryId, LibraryState.Draft);
            if (c?.CheckedOutTo != null)
            {
                throw new System.AccessViolationException($"The library is already checked out to: {c.CheckedOutTo}");
            }

            var library = repo.Get(libraryId);
            if (library == null)
            {
                throw new ItemNotFoundException($"The library {libraryId} could not be found.");
            }

            // Example: a base at version 3 yields draft version 4. Data is assigned by reference,
            // and the language list is a new list holding the same entry objects.
            var newVersion = new Library
            {
                Id = library.Id,
                Version = library.Version + 1,
                CheckedOutTo = userName,
                Data = library.Data,
                LanguageSpecificData = new List<LibraryLanguageSpecificData>(library.LanguageSpecificData),
                State = LibraryState.Draft
            };

            repo.Add(newVersion, userName);
            this.AuditLibrary(newVersion);
            return newVersion.Version;
        }

        /// <summary>
        /// Sets state and checkout exactly as given, with no check of the current state or checkout
        /// holder; a null checkedOutTo leaves the version unclaimed, which AddNewVersionOfLibrary
        /// treats as not checked out.
        /// </summary>
        public void UpdateLibraryState(string libraryId, int libraryVersion, LibraryState state, string checkedOutTo, string userName)
        {
            var repo = this.libraryRepositoryProvider(AccessMode.ReadWrite);
            var library = repo.Get(libraryId, libraryVersion);
            library.State = state;
            library.CheckedOutTo = checkedOutTo;
            repo.Update(library, userName);
            this.AuditLibrary(library);
        }

        public int CountLibraryItems(string libraryId, int version)
        {
            return this.libraryItemRepositoryProvider(AccessMode.ReadOnly).CountLibraryItems(libraryId, version);
        }

        public IEnumerable<LibraryWithExtendedInfo> GetLibraries(string language)
        {
            return this.libraryRepositoryProvider(AccessMode.ReadOnly).GetLibraries(language);
        }

        /// <summary>
        /// Adds each item through the repository without any checkout check; item.Library must be
        /// set because it is passed to the audit.
        /// </summary>
        public void AddLibraryItems(IEnumerable<LibraryItem> libraryItems)
        {
            var repo = this.libraryItemRepositoryProvider(AccessMode.ReadWrite);
            foreach (var item in libraryItems)
            {
                repo.Add(item);
                this.AuditLibrary(item.Library);
                this.AuditLibraryItem(item);
            }
        }

        /// <summary>
        /// Turns each measurement into an item of the user's checked-out draft and returns the ids
        /// actually added. A null id list returns an empty list; measurements already present and
        /// not deleted are skipped.
        /// </summary>
        public IList<string> AddLibraryItemsFromMeasurements(string libraryId, IList<string> measurementIds, string userName)
        {
            if (measurementIds == null)
            {
                return new List<string>();
            }

            var libraryItemRepository = this.libraryItemRepositoryProvider(AccessMode.ReadWrite);
            var library = this.GetCheckedOutLibrary(libraryId, userName);
            // ToDictionary throws ArgumentException if the repository returns two items with the
            // same Id.
            var libraryItems = libraryItemRepository.GetLibraryItems(library.Id, library.Version)
                .ToDictionary(li => li.Id, li => li);

            // ToList runs every addition before Where drops the null results of skipped ids; a
            // missing measurement throws and stops the remaining ids, while earlier ones stay
            // attached to the library.
            return measurementIds.Select(measurementId => this.AddLibraryItemFromMeasurement(measurementId, library, libraryItems, libraryItemRepository)).ToList().Where(itemId => itemId != null).ToList();
        }

        private string AddLibraryItemFromMeasurement(string measurementId, Library library, Dictionary<string, LibraryItem> libraryItems, ILibraryItemRepository libraryItemRepository)
        {
            // The measurement is loaded before PrepereAddlibraryItem, so an unknown id throws even
            // if it would have been skipped.
            var measurement = this.measurementService.GetMeasurement(measurementId, AccessMode.ReadWrite);

            if (measurement == null)
            {
                throw new ItemNotFoundException($"The measurement {measurementId} could not be found.");
            }

            if(!this.PrepereAddlibraryItem(measurementId, library, libraryItems, libraryItemRepository))
                return null;

            var result = this.measurementService.GetMeasurementResult(measurementId, AccessMode.ReadWrite);

            LibraryItem sourceLibraryItem = null;
            // The substance source is the measurement's default match if set, else the first
            // result match, else none; the first match is taken in the result's own order.
            if (measurement.DefaultMatchLibraryItem != null)
            {
                sourceLibraryItem = measurement.DefaultMatchLibraryItem;
            }
            else if (result != null && result.ResultMatches.Any())
            {
                sourceLibraryItem = result.ResultMatches.First().LibraryItem;
            }

            // The item takes the measurement's id, so the duplicate check in PrepereAddlibraryItem
            // compares measurement ids against item ids. Measurement data is assigned by
            // reference.
            LibraryItem libraryItem = new LibraryItem
            {
                Id = measurementId,
                Library = library,
                LibraryId = library.Id,
                LibraryVersion = library.Version,
                Tag = measurement.Tag,
                MeasurementData = measurement.MeasurementData,
            };
            if (sourceLibraryItem != null)
            {
                // SubstanceData is the source's object, while the language list is a new list of
                // the same entries.
                libraryItem.SubstanceData = sourceLibraryItem.SubstanceData;
                libraryItem.SubstanceLanguageSpecificData =
                    new List<SubstanceLanguageSpecificData>(sourceLibraryItem.SubstanceLanguageSpecificData);
            }
            else
            {
                // Without any match a placeholder substance is created in the library's default
                // language.
                this.CreateSubstanceData(libraryItem, measurement, library.Data.DefaultLanguage);
            }

            library.LibraryItems.Add(libraryItem);
            this.AuditLibrary(library);
            this.AuditLibraryItem(libraryItem);
            return libraryItem.Id;
        }

        /// <summary>
        /// Decides whether an id may be added to the draft: false when the visible item is not
        /// deleted, true otherwise. A deleted marker row in the draft version itself is deleted
        /// first; a deleted item from an older version leaves nothing to remove.
        /// </summary>
        private bool PrepereAddlibraryItem(string measurementId, Library library, Dictionary<string, LibraryItem> libraryItems, ILibraryItemRepository libraryItemRepository)
        {
            if (libraryItems.ContainsKey(measurementId))
            {
                var existing = libraryItems[measurementId];
                if (!existing.State.HasFlag(LibraryItemState.Deleted))
                {
                    // Nothing to do
                    this.log.Info($"{measurementId} is already added to {library.Id}/{library.Version}. Ignored.");
                    return false;
                }
                // Items visible in the draft can come from earlier versions, so only a row created
                // in this version is physically deleted.
                if (existing.LibraryVersion == library.Version)
                {
                    // The item already exists in this version of the library, but is marked as deleted
                    this.log.Info($"{measurementId} is marked as deleted in {library.Id}/{library.Version}. Deleting item");
                    libraryItemRepository.Delete(existing);
                    this.AuditLibrary(library);
                    this.AuditLibraryItem(existing);
                }
            }

            return true;
        }

        /// <summary>
        /// Gives an item with no matched substance placeholder data: an empty CAS list, data type
        /// Custom, and one language entry holding a name, empty synonym and reference lists and a
        /// disclaimer HTML block as custom content.
        /// </summary>
        private void CreateSubstanceData(LibraryItem item, Measurement measurement, string language)
        {
            item.SubstanceData = new SubstanceData
            {
                CasList = new PersistableStringCollection(),
                DataTypes = new PersistableSubstanceDataTypeCollection(new[] { SubstanceDataType.Custom }),
            };

            item.SubstanceLanguageSpecificData = new List<SubstanceLanguageSpecificData>(new[]
            {
                new SubstanceLanguageSpecificData
                {
                    // Example: session number 17 gives the name "A-17".
                    Name = "A-" + measurement.MeasurementData.SessionNo,
                    Language = language,
                    SynonymList = new PersistableStringCollection(),
                    ReferenceUriList = new PersistableStringCollection(),
                    CustomData = new SubstanceCustomData
                    {
                        Content = $"<h1>Disclaimer</h1><p>The information above is believed to be accurate and represents the best information currently available to us. However, we make no warranty of merchantability or any other warranty, express or implied, with respect to such information, and we assume no liability resulting from its use. Users should make their own investigations to determine the suitability of the information for their particular purposes.In no event shall {"Jalmetix AB"} be liable for any claims, losses, or damages of any third party or for lost profits or any special, indirect, incidental, consequential or exemplary damages, howsoever arising, even if {"Jalmetix AB"} has been advised of the possibility of such damages.</p>"
                    }
                },
            });
            // item.Library is set by the caller before this runs; that caller audits the library
            // and item again after attaching the item.
            this.AuditLibrary(item.Library);
            this.AuditLibraryItem(item);
        }


        /// <summary>
        /// Adds items from another library version to the user's draft, returning the added ids
        /// and, through licensedItemIds, those of them that are licensed. Null input returns empty
        /// lists; items already present and not deleted are left out of both.
        /// </summary>
        public IList<string> AddLibraryItemsFromLibrary(string libraryId, IList<string> libraryItemIdsToAdd, string fromLibraryId,
            int fromLibraryVersion, out IList<string> licensedItemIds, string userName)
        {
            licensedItemIds = new List<string>();

            if (libraryItemIdsToAdd == null)
            {
                return new List<string>();
            }

            var libraryItemRepository = this.libraryItemRepositoryProvider(AccessMode.ReadWrite);
            var library = this.GetCheckedOutLibrary(libraryId, userName);
            var libraryItems = libraryItemRepository.GetLibraryItems(library.Id, library.Version)
                .ToDictionary(li => li.Id, li => li);

            // An out parameter cannot be used inside a lambda in C#, so this local refers to the
            // same list and additions through it reach the caller.
            var licensedIds = licensedItemIds;

            var lids = libraryItemIdsToAdd.Select(libraryItemIdToAdd =>
            {
                bool isLicensed;
                var id = this.AddLibraryItemFromLibrary(libraryItemIdToAdd, fromLibraryId, fromLibraryVersion, library,
                    libraryItems, libraryItemRepository, out isLicensed);
                if (isLicensed)
                {
                    licensedIds.Add(id);
                }
                return id;
            }).ToList().Where(itemId => itemId != null).ToList();

            return lids;
        }

        /// <summary>
        /// Copies the chosen spec store items into the tenant, then adds them to the user's draft
        /// as licensed items and returns the ids added. A null id list returns an empty list
        /// without any copy.
        /// </summary>
        public IList<string> AddLibraryItemsFromSpecStore(string libraryId, string categoryId, IList<string> specStoreItemIdsToAdd, string userName)
        {
            if (specStoreItemIdsToAdd == null)
            {
                return new List<string>();
            }

            // The copy runs before the checkout check, so it happens even when
            // GetCheckedOutLibrary then throws.
            this.specStoreService.CopyItemsToTenant(categoryId, specStoreItemIdsToAdd);

            var libraryItemRepository = this.libraryItemRepositoryProvider(AccessMode.ReadWrite);
            var library = this.GetCheckedOutLibrary(libraryId, userName);
            var libraryItems = libraryItemRepository.GetLibraryItems(library.Id, library.Version)
                .ToDictionary(li => li.Id, li => li);

            var lids = specStoreItemIdsToAdd.Select(specStoreItemToAdd =>
                this.AddLibraryItemFromSpecStore(categoryId, specStoreItemToAdd, libraryItemRepository, library,
                    libraryItems)).ToList().Where(itemId => itemId != null).ToList();

            return lids;
        }


        private string AddLibraryItemFromSpecStore(string categoryId, string categoryItemId,
            ILibraryItemRepository libraryItemRepository, Library library, Dictionary<string, LibraryItem> libraryItems)
        {
            // Each item is read from the category through the item repository; a missing one
            // throws and stops the remaining ids.
            var categoryItem = libraryItemRepository.GetCategoryItem(categoryId, categoryItemId);
            if (categoryItem == null)
            {
                throw new ItemNotFoundException($"The category item {categoryItemId} could not be found.");
            }
            if (!PrepereAddlibraryItem(categoryItem.Id, library, libraryItems, libraryItemRepository)) { return null; }
            // Spec store items are always marked licensed.
            var itemId = this.AddLibraryItem(library, categoryItem, true);

            return itemId;
        }


        /// <summary>
        /// Creates the draft's copy of a source item; only LibraryId is set, not the Library
        /// navigation, and measurement and substance data are assigned from the source while the
        /// language list is a new list of the same entries.
        /// </summary>
        private string AddLibraryItem(Library library, LibraryItem sourceLibraryItem, bool isLicensed)
        {
            var libraryItem = new LibraryItem
            {
                Id = sourceLibraryItem.Id,
                LibraryId = library.Id,
                LibraryVersion = library.Version,
                Tag = sourceLibraryItem.Tag,
                MeasurementData = sourceLibraryItem.MeasurementData,
                SubstanceData = sourceLibraryItem.SubstanceData,
                SubstanceLanguageSpecificData =
                    new List<SubstanceLanguageSpecificData>(sourceLibraryItem.SubstanceLanguageSpecificData),
                IsLicensed = isLicensed
            };

            library.LibraryItems.Add(libraryItem);
            this.AuditLibrary(library);
            this.AuditLibraryItem(libraryItem);
            return libraryItem.Id;
        }
        /// <summary>
        /// Fetches the source item from the other library version and adds it to the draft,
        /// reporting its licensing through isLicensed.
        /// </summary>
        private string AddLibraryItemFromLibrary(string libraryItemIdToAdd, string fromLibraryId, int fromLibraryVersion, Library library,
            Dictionary<string, LibraryItem> libraryItems,
            ILibraryItemRepository libraryItemRepository, out bool isLicensed)
        {
            isLicensed = false;
            var sourceLibraryItem =
                libraryItemRepository.GetLibraryItem(fromLibraryId, fromLibraryVersion, libraryItemIdToAdd, false);
            if (sourceLibraryItem == null)
            {
                throw new ItemNotFoundException($"The library item {libraryItemIdToAdd} could not be found.");
            }

            if (!PrepereAddlibraryItem(sourceLibraryItem.Id, library, libraryItems, libraryItemRepository))
            {
                return null;
            }

            // isLicensed is set only after the duplicate check passes, so skipped items never
            // enter the caller's licensed list.
            isLicensed = sourceLibraryItem.IsLicensed;
            return AddLibraryItem(library, sourceLibraryItem, sourceLibraryItem.IsLicensed);
        }

        /// <summary>
        /// A null array is ignored; ids are removed in order and a failing one throws, leaving
        /// earlier removals in place.
        /// </summary>
        public void RemoveLibraryItems(string libraryId, string[] libraryItemIds, string userName)
        {
            if (libraryItemIds == null)
            {
                return;
            }

            foreach (var id in libraryItemIds)
            {
                this.RemoveLibraryItem(libraryId, id, userName);
            }
        }

        /// <summary>
        /// Removes one item from the user's draft: an item from an older version gets a deleted
        /// marker row in the draft version, while one created in the draft is just flagged Deleted.
        /// Throws when the draft or the item is not found.
        /// </summary>
        public void RemoveLibraryItem(string libraryId, string libraryItemId, string userName)
        {
            var library = this.GetCheckedOutLibrary(libraryId, userName);

            var libraryItemRepository = this.libraryItemRepositoryProvider(AccessMode.ReadWrite);
            // The lookup uses the draft's version number, yet the item returned can belong to an
            // earlier version, which the check below distinguishes.
            var libraryItem = libraryItemRepository.GetLibraryItem(libraryId, library.Version, libraryItemId, false);
            if (libraryItem == null)
            {
                throw new ItemNotFoundException($"The library item {libraryItemId} could not be found.");
            }

            this.AuditLibrary(library);
            if (libraryItem.LibraryVersion != library.Version)
            {
                // Create a removed item. It is removed from the newer library version, but not the older
                var removedItem = new LibraryItem
                {
                    Id = libraryItem.Id,
                    LibraryId = libraryItem.LibraryId,
                    LibraryVersion = library.Version,
                    State = LibraryItemState.Deleted
                };
                // The marker carries only id, library, version and state, with no measurement or
                // substance data.
                libraryItemRepository.Add(removedItem);
                this.AuditLibraryItem(removedItem);
            }
            else
            {
                // The item was created in the most recent version, update it directly so we won't have an item that neither exist nor remove
                libraryItem.State = LibraryItemState.Deleted;
                this.AuditLibraryItem(libraryItem);
            }
        }

        /// <summary>
        /// Applies edits to an item of the user's draft, comparing each part with the stored item
        /// and keeping the stored object where nothing changed. An item from an older version is
        /// saved as a new row in the draft version; one created in the draft is modified in place.
        /// </summary>
        public void UpdateLibraryItem(LibraryItem libraryItem, string userName, bool adjustTimeZone = true)
        {
            var library = this.GetCheckedOutLibrary(libraryItem.LibraryId, userName);
            // delta is the stored item as the draft currently sees it; it is the baseline for
            // every comparison below.
            var delta = this.libraryItemRepositoryProvider(AccessMode.ReadWrite)
                .GetLibraryItemWithData(library.Id, library.Version, libraryItem.Id);
            if (delta == null)
            {
                throw new ItemNotFoundException($"The library item {libraryItem.Id} could not be found.");
            }

            if (adjustTimeZone)
            {
                // Adjust the time zone to the client. There is a bug in MS SQL where the time is always handled as
                // a UTC time even if the datetime is set to another time zone.
                var offset = delta.MeasurementData.Time.Offset;
                // Example: stored offset +02:00, incoming 10:00Z: the result is 12:00+02:00, the same
                // instant at the stored item's offset, whatever the server's local zone.
                libraryItem.MeasurementData.Time = libraryItem.MeasurementData.Time.ToOffset(offset);
            }

            // Captured before the incoming item's language list may be replaced below, so the loop
            // still iterates over the caller's languages.
            var newData = libraryItem.SubstanceLanguageSpecificData;
            LibraryItem toModify = null;

            if (delta.LibraryVersion != library.Version)
            {
                // Update the library version so that the change happens in the correct document in ES if necessary.
                libraryItem.LibraryVersion = library.Version;

                // In this case the item has been created in an older version. We can't update it.
                // Instead we need to create a new one.
                toModify = libraryItem;
                // The new row starts from a copy of the stored languages; its entries are the
                // stored objects themselves, so Remove in the loop below finds the stored match.
                toModify.SubstanceLanguageSpecificData =
                    new List<SubstanceLanguageSpecificData>(delta.SubstanceLanguageSpecificData);
                library.LibraryItems.Add(libraryItem);
            }
            else
            {
                // Just update the one in this library version
                toModify = delta;
            }

            // The tag is taken from the input without comparison.
            toModify.Tag = libraryItem.Tag;

            // Same comparison settings as in UpdateLibrary: runtime types, key and IgnoreCompare
            // members and audit timestamps do not count as differences.
            CompareLogic compareLogic = new CompareLogic(new ComparisonConfig
            {
                IgnoreObjectTypes = true,
                AttributesToIgnore = { typeof(System.ComponentModel.DataAnnotations.KeyAttribute), typeof(DorriNo.Common.IgnoreCompareAttribute) },
                MembersToIgnore = { nameof(BaseModel.CreatedDate), nameof(BaseModel.CreatedBy), nameof(BaseModel.UpdatedDate), nameof(BaseModel.UpdatedBy) }
            });

            // Keep the background and foreground unchanged as they cannot be changed through the UI
            libraryItem.MeasurementData.Background = delta.MeasurementData.Background;
            libraryItem.MeasurementData.Foreground = delta.MeasurementData.Foreground;
            // Because the three spectrum fields are copied from the stored item before comparing,
            // they can never show up as a difference or be changed here.
            libraryItem.MeasurementData.ProcessedSpectrum = delta.MeasurementData.ProcessedSpectrum;

            var compareResult = compareLogic.Compare(delta.MeasurementData, libraryItem.MeasurementData);
            if (!compareResult.AreEqual)
            {
                log.Debug($"MeasurementData is updated. Differences: {compareResult.DifferencesString}");
                toModify.MeasurementData = libraryItem.MeasurementData;
            }
            else
            {
                log.Debug($"Data is unchanged.");
                // When nothing changed the stored object is reused; for an item from an older
                // version this puts the stored MeasurementData onto the new row.
                toModify.MeasurementData = delta.MeasurementData;
            }

            compareResult = compareLogic.Compare(delta.SubstanceData, libraryItem.SubstanceData);
            if (!compareResult.AreEqual)
            {
                log.Debug($"SubstanceData is updated. Differences: {compareResult.DifferencesString}");
                toModify.SubstanceData = libraryItem.SubstanceData;
            }
            else
            {
                log.Debug($"Data is unchanged.");
                // Substance data follows the same rule: incoming object if different, stored
                // object otherwise.
                toModify.SubstanceData = delta.SubstanceData;
            }

            // A language not yet stored finds no match and compares unequal, so it is added;
            // stored languages the input lacks are kept.
            foreach (var languageData in newData)
            {
                var languageData2 = delta.SubstanceLanguageSpecificData.FirstOrDefault(ex => ex.Language == languageData.Language);
                compareResult = compareLogic.Compare(languageData, languageData2);
                if (!compareResult.AreEqual)
                {
                    log.Debug($"Substance Language Data in {languageData.Language} is updated. Differences: {compareResult.DifferencesString}");
                    toModify.SubstanceLanguageSpecificData.Remove(languageData2);
                    toModify.SubstanceLanguageSpecificData.Add(languageData);

                }
                else
                {
                    log.Debug($"Language Data in {languageData.Language} is unchanged.");
                }
            }

            // In the same-version case delta and toModify are one object, so it is audited twice.
            this.AuditLibrary(library);
            this.AuditLibraryItem(delta);
            this.AuditLibraryItem(toModify);
        }

        /// <summary>
        /// Returns the library's draft version and enforces that it is checked out to userName. No
        /// draft gives ItemNotFoundException; a draft held by anyone else, or by no one, gives
        /// AccessViolationException.
        /// </summary>
        private Library GetCheckedOutLibrary(string libraryId, string userName)
        {
            var library = this.libraryRepositoryProvider(AccessMode.ReadWrite).Get(libraryId, LibraryState.Draft);
            if (library == null)
            {
                throw new ItemNotFoundException($"The library {libraryId} could not be found. It must be a draft.");
            }

            // Plain string inequality, so the comparison is ordinal and case-sensitive, and a null
            // CheckedOutTo fails for any non-null user name.
            if (library.CheckedOutTo != userName)
            {
                throw new System.AccessViolationException("Library is not checked out by you.");
            }
            return library;
        }
    }
}
