/*
 * Serves the library web API. Each action takes the caller's user name, hands reads and writes to
 * the library service, maps entities to DTOs with AutoMapper, and commits through SaveChanges,
 * which writes any pending audit entry before the measurement database. Spectrum payloads are kept
 * outside the database. Write actions gather them per Spectrum entity and upload them to the blob
 * repository only after the database save; read actions fetch them back in one batch keyed by
 * SpectrumDataId. The file endpoints build head, spectra and per-language substance files through
 * CreateLibraryFiles, where a path provider decides where each file goes and whether it is written
 * at all, and then stream one file or a zip. Several write actions turn service not-found and
 * access-violation exceptions into 404 and 403 responses.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Transactions;
using System.Web.Http;
using AuditLogService.Db.Data;
using AuditLogService.Services;
using AutoMapper;
using BlobRepositoryService.Client;
using DorriNo.Common.Audit;
using DorriNo.Common.Db;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Authorization;
using DorriNo.Zipping;
using log4net;
using MeasurementService.Client;
using MeasurementService.Converters;
using MeasurementService.Db.Data;
using MeasurementService.Db.Models;
using MeasurementService.Dto;
using MeasurementService.Helpers;
using MeasurementService.Models;
using MeasurementService.Services;
using Newtonsoft.Json;
using Swashbuckle.Swagger.Annotations;
using LibraryState = MeasurementService.Db.Data.LibraryState;

namespace MeasurementService.Controllers
{
    /// <summary>
    /// Changes staged by the library service are persisted only when an action calls SaveChanges.
    /// The read-only actions never call it.
    /// </summary>
    [AuthorizationTenantRequired]
    [RoutePrefix("api/libraries")]
    public class LibraryController : DorriNoApiController, ILibraryApi
    {
        /// <summary>
        /// Suffix given to DetermineExportFileName when Export names its zip archive.
        /// </summary>
        private const string Zip = "zip";
        private const string TarGz = "tar.gz";

        private readonly IFileSystem _fileSystem;
        private readonly ILibraryService _libraryService;
        private readonly ILibraryExportService _libraryExportService;
        private readonly IArchivingService _archivingService;
        private readonly ISpectrumService _spectrumService;
        /// <summary>
        /// Unit of work for the measurement database. SaveChanges commits it last, after any audit
        /// entry.
        /// </summary>
        private readonly TenantUnitOfWork<MeasurementDbContext> _unitOfWork;
        /// <summary>
        /// Unit of work for the audit log database. It is only saved when the audit context holds
        /// an entry.
        /// </summary>
        private readonly TenantUnitOfWork<AuditLogDbContext> _auditLogUnitOfWork;
        private readonly IAuditLogService _auditLogService;
        private readonly IAuditContext _auditContext;
        private readonly ILog _log;
        /// <summary>
        /// Root folder handed to every file path provider. It is read from the libraryTempPath app
        /// setting and is null when that key is absent.
        /// </summary>
        private readonly string _libraryTempPath;
        /// <summary>
        /// Stores and fetches spectrum data blobs under the default tenant. The SpectrumDataId of a
        /// spectrum is the blob key.
        /// </summary>
        private readonly IBlobRepositoryClient _blobRepositoryClient;

        public LibraryController(
            IFileSystem fileSystem,
            ILibraryService libraryService,
            ILibraryExportService libraryExportService,
            IArchivingService archivingService,
            ISpectrumService spectrumService,
            TenantUnitOfWork<MeasurementDbContext> unitOfWork,
            ILog log,
            IBlobRepositoryClient blobRepositoryClient,
            TenantUnitOfWork<AuditLogDbContext> auditLogUnitOfWork,
            IAuditLogService auditLogService,
            IAuditContext auditContext)
        {
            _fileSystem = fileSystem;
            _libraryService = libraryService;
            _libraryExportService = libraryExportService;
            _archivingService = archivingService;
            _spectrumService = spectrumService;
            _unitOfWork = unitOfWork;
            _log = log;
            _blobRepositoryClient = blobRepositoryClient;
            // The setting is read once per controller instance, so every file endpoint of that
            // instance uses the same root.
            _libraryTempPath = ConfigurationManager.AppSettings["libraryTempPath"];
            _auditLogUnitOfWork = auditLogUnitOfWork;
            _auditContext = auditContext;
            _auditLogService = auditLogService;
        }

        /// <summary>
        /// Saves the audit log first, and only when the current request produced an audit entry.
        /// The measurement database is saved afterwards. These are two separate saves, so if the
        /// audit save throws, this call does not reach the measurement save.
        /// </summary>
        private void SaveChanges()
        {
            if (_auditContext.Entry != null)
            {
                _auditLogService.UpdateEntry(_auditContext.Entry);
                _auditLogUnitOfWork.SaveChanges();
            }

            _unitOfWork.SaveChanges();
        }

        [HttpGet]
        [Route("")]
        public Task<LibraryWithExtendedInfoListDto> GetLibraries(string language)
        {
            // The list is materialised so the mapping below and the loop walk the same items in
            // the same order.
            var libraries = _libraryService.GetLibraries(language).ToList();
            var libraryDtos = Mapper.Map<IEnumerable<LibraryWithExtendedInfoDto>>(libraries).ToList();
            // DTOs are matched to their source libraries by position. This relies on the mapped
            // list having one entry per library, in source order.
            var i = 0;
            foreach (var library in libraries)
            {
                // Each library costs one more version lookup. The result is null when that
                // library's summary state is Deleted.
                libraryDtos[i++].Versions = GetVersions(library.Library);
            }

            return Task.FromResult(new LibraryWithExtendedInfoListDto
            {
                LibrariesWithExtendedInfo = libraryDtos
            });
        }

        [HttpGet]
        [Route("{libraryId}/{libraryVersion?}")]
        public Task<LibraryWithExtendedInfoDto> GetLibrary(string libraryId, int? libraryVersion = null,
            string language = null)
        {
            // A null version lets the service pick which version to return.
            var item = _libraryService.GetLibrary(libraryId, libraryVersion, language, GetUserName());
            // Only a stored state exactly equal to Deleted counts as gone. Such libraries get a
            // 404, just like missing ones.
            if (item == null || item.Library.State == LibraryState.Deleted)
                throw NotFoundException("Item not found.");
            var dto = Mapper.Map<LibraryWithExtendedInfoDto>(item);
            dto.Versions = GetVersions(item.Library);
            return Task.FromResult(Mapper.Map<LibraryWithExtendedInfoDto>(dto));
        }

        /// <summary>
        /// Combines the caller-specific version summary of the whole library with the state of the
        /// one version passed in. CurrentState comes from the summary, while VersionState describes
        /// this particular version. Returns null when the summary reports the library as Deleted.
        /// </summary>
        private LibraryVersionsDto GetVersions(Library library)
        {
            var item = _libraryService.GetLibraryVersions(library.Id, GetUserName());
            if (item.State == LibraryState.Deleted) return null;
            return new LibraryVersionsDto
            {
                CheckedOutTo = item.CheckedOutTo,
                CurrentState = LibraryStateConverter(item.State, item.CheckedOutTo),
                PublishedVersion = item.PublishedVersion,
                DraftVersion = item.DraftVersion,
                AllPublishedVersions = item.AllPublishedVersions,
                VersionState = LibraryStateConverter(library)
            };
        }

        private Dto.LibraryState LibraryStateConverter(Library library)
        {
            return LibraryStateConverter(library.State, library.CheckedOutTo);
        }

        /// <summary>
        /// Check-out status takes precedence over the stored flags. A library checked out to the
        /// caller is CheckedOutToYou, and one checked out to anyone else is CheckedOutToOther.
        /// Otherwise the flags are tested in the order Draft, Published, Locked, so a state with
        /// both Draft and Published reports Draft. Any state without one of those three flags
        /// throws, which surfaces as a server error.
        /// </summary>
        private Dto.LibraryState LibraryStateConverter(LibraryState state, string checkedOutTo)
        {
            if (checkedOutTo == GetUserName()) return Dto.LibraryState.CheckedOutToYou;
            if (checkedOutTo != null) return Dto.LibraryState.CheckedOutToOther;
            if (state.HasFlag(LibraryState.Draft)) return Dto.LibraryState.Draft;
            if (state.HasFlag(LibraryState.Published)) return Dto.LibraryState.Published;
            if (state.HasFlag(LibraryState.Locked)) return Dto.LibraryState.Locked;
            throw new Exception($"Invalid library state: {state}");
        }

        [HttpPut]
        [Route("{libraryId}/{libraryVersion}")]
        public Task UpdateLibrary(string libraryId, int libraryVersion, LibraryBaseDto dto)
        {
            _log.Info("PUT UpdateLibrary");
            try
            {
                // Id and version from the route replace whatever the body mapped into the entity.
                var library = Mapper.Map<Library>(dto);
                library.Id = libraryId;
                library.Version = libraryVersion;
                _libraryService.UpdateLibrary(library, GetUserName());
                // The save sits inside the try, so not-found or access errors raised while saving
                // are translated as well.
                SaveChanges();
            }
            catch (ItemNotFoundException e)
            {
                throw NotFoundException(e.Message);
            }
            catch (AccessViolationException e)
            {
                throw ForbiddenException(e.Message);
            }

            return Task.CompletedTask;
        }

        [HttpPost]
        [Route("{libraryId}/{libraryVersion}")]
        public Task AddLibrary(string libraryId, int libraryVersion, LibraryBaseDto dto)
        {
            _log.Info("POST AddLibraryWithVersion");
            // Creates a specific version directly. It always starts as a Draft checked out to the
            // caller. Service exceptions are not translated here.
            var library = Mapper.Map<Library>(dto);
            library.Id = libraryId;
            library.Version = libraryVersion;
            library.State = LibraryState.Draft;
            library.CheckedOutTo = GetUserName();
            _libraryService.AddLibrary(library, GetUserName());
            SaveChanges();
            
            return Task.CompletedTask;
        }

        [HttpPost]
        [Route("")]
        public Task<AddLibraryResultDto> CreateLibrary(LibraryBaseDto dto)
        {
            _log.Info("POST AddLibrary");
            var library = Mapper.Map<Library>(dto);
            // The service generates the new library id. The response always reports version 1.
            var result = _libraryService.CreateLibrary(library, GetUserName());
            SaveChanges();
            return Task.FromResult(new AddLibraryResultDto
            {
                Id = result,
                Version = 1
            });
        }

        [HttpPost]
        [Route("{libraryId}/version")]
        public Task<int> AddNewVersionOfLibrary(string libraryId)
        {
            _log.Info("POST AddNewVersionOfLibrary");
            int result;
            try
            {
                // The service returns the number of the newly created version, which is passed
                // back to the client after the save.
                result = _libraryService.AddNewVersionOfLibrary(libraryId, GetUserName());
            }
            catch (ItemNotFoundException e)
            {
                throw NotFoundException(e.Message);
            }
            catch (AccessViolationException e)
            {
                throw ForbiddenException(e.Message);
            }

            // Reached only when the service call succeeded, because both catch blocks rethrow.
            SaveChanges();
            return Task.FromResult(result);
        }

        [HttpPost]
        [Route("{libraryId}/{libraryVersion}/state")]
        public Task UpdateLibraryState(string libraryId, int libraryVersion, Dto.LibraryState state,
            string checkedOutTo = null)
        {
            _log.Info(
                $"POST UpdateLibraryState {libraryId}/{libraryVersion} to state {state}/{checkedOutTo}");
            // Deleting version 1 removes the whole library. Deleting a later version, or any other
            // state change, goes to UpdateLibraryState with the DTO state mapped to the database
            // enum. For example, Deleted on version 3 only marks that version.
            if (state == Dto.LibraryState.Deleted && libraryVersion == 1)
            {
                _libraryService.RemoveLibrary(libraryId, GetUserName());
            }
            else
            {
                _libraryService.UpdateLibraryState(libraryId, libraryVersion,
                    Mapper.Map<LibraryState>(state), checkedOutTo, GetUserName());
            }

            SaveChanges();
            return Task.CompletedTask;
        }

        [HttpDelete]
        [Route("{libraryId}")]
        public Task RemoveLibrary(string libraryId, string language = null)
        {
            _log.Info($"DELETE Library {libraryId}");
            try
            {
                // Only a missing library becomes a 404 here. Other service exceptions pass through
                // unchanged.
                _libraryService.RemoveLibrary(libraryId, GetUserName());
            }
            catch (ItemNotFoundException e)
            {
                throw NotFoundException(e.Message);
            }

            SaveChanges();
            return Task.CompletedTask;
        }

        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/items")]
        public Task<IEnumerable<LibraryItemInfoDto>> GetLibraryItems(
            string libraryId,
            int libraryVersion,
            string language,
            [FromUri] FilterParameters parameters)
        {
            // Returns every item of the given version in the requested language, mapped to summary
            // DTOs.
            return Task.FromResult(Mapper.Map<IEnumerable<LibraryItemInfoDto>>(
                _libraryService.GetLibraryItems(libraryId, libraryVersion, language)));
        }

        [HttpGet]
        [Route("search")]
        public Task<IEnumerable<LibrarySearchItemDto>> GetLibraryItemsMatching(string search, string language)
        {
            return Task.FromResult(_libraryService.GetLibraryItemsMatching(search, language));
        }

        [HttpGet]
        [Route(
            "{libraryId}/{libraryVersion}/items/{libraryItemId}/copyfrom/{copyLibraryId}/{copyLibraryVersion}/items/{copyLibraryItemId}")]
        public Task<bool> CopyFrom(
            string libraryId,
            int? libraryVersion,
            string libraryItemId,
            string copyLibraryId,
            int? copyLibraryVersion,
            string copyLibraryItemId)
        {
            // Copies one item from the source library version into the target item. Null versions
            // are forwarded to the service unchanged.
            var wasCopied = _libraryService.CopyFrom(
                libraryId,
                libraryVersion,
                libraryItemId,
                copyLibraryId,
                copyLibraryVersion,
                copyLibraryItemId,
                GetUserName());

            // Saves only when the service reports that a copy happened. A false result leaves
            // nothing to commit.
            if (wasCopied)
            {
                SaveChanges();
            }

            return Task.FromResult(wasCopied);
        }

        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/items/count")]
        public Task<int> CountLibraryItems(string libraryId, int libraryVersion)
        {
            return Task.FromResult(_libraryService.CountLibraryItems(libraryId, libraryVersion));
        }

        [HttpGet]
        [Route("{libraryId}/items/{libraryItemId}")]
        public async Task<LibraryItemDetailsDto> GetLibraryItem(string libraryId, string libraryItemId, string language)
        {
            // Resolves the newest version the caller may read. Zero means no readable version
            // exists.
            var version = _libraryService.GetLatestVersionNoOfLibrary(libraryId, GetUserName(), AccessMode.Read);
            if (version == 0)
                throw NotFoundException("Item not found.");
            return await GetLibraryItem(libraryId, version, libraryItemId, language);
        }

        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/items/{libraryItemId}")]
        public async Task<LibraryItemDetailsDto> GetLibraryItem(string libraryId, int libraryVersion,
            string libraryItemId, string language)
        {
            // Checks that the version exists and is readable before the item itself is looked up.
            var library = _libraryService.GetLibrary(libraryId, libraryVersion, AccessMode.Read);
            if (library == null)
                throw NotFoundException("Item not found.");
            var libraryItem = _libraryService.GetLibraryItem(libraryItemId, libraryId, libraryVersion, language);
            if (libraryItem == null)
                throw NotFoundException("Item not found.");
            // Only the processed spectrum is loaded as points. Background and foreground are not
            // part of this response.
            var spectrumPoints = await _spectrumService.GetSpectrumPoints(libraryItem.MeasurementData
                .ProcessedSpectrum);
            var libraryLanguages = _libraryService.GetLibraryLanguages(libraryId, libraryVersion, GetUserName(),
                AccessMode.Read);
            // Falls back to the library's default language when the requested one is not among the
            // library's languages. For example, with languages en and de, a request for fr is
            // answered as the default language.
            var currentLanguage = libraryLanguages.Contains(language) ? language : library.Data.DefaultLanguage;

            return new LibraryItemDetailsDto
            {
                Item = Mapper.Map<LibraryItemDto>(libraryItem),
                Points = spectrumPoints,
                LibraryVersion = libraryVersion,
                LibraryLanguage = currentLanguage,
                Versions = GetVersions(library)
            };
        }

        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/items/{libraryItemId}/spectra/{spectrumFormat}")]
        public async Task<LibraryItemDto> GetLibraryItemSpectra(string libraryId, int libraryVersion,
            string libraryItemId, SpectrumFormat spectrumFormat)
        {
            // Loads the item together with its spectrum entities, which are needed for the three
            // conversions below.
            var libraryItem =
                _libraryService.GetLibraryItemWithData(libraryItemId, libraryId, libraryVersion, AccessMode.Read);
            if (libraryItem == null)
                throw NotFoundException("Item not found.");
            var libraryItemDto = Mapper.Map<LibraryItemDto>(libraryItem);
            // The mapped spectra are replaced by data converted to the requested format. The three
            // conversions run one after another.
            libraryItemDto.MeasurementData.ProcessedSpectrum = await _spectrumService.GetSpectrumData(
                libraryItem.MeasurementData.ProcessedSpectrum, spectrumFormat);
            libraryItemDto.MeasurementData.Background = await _spectrumService.GetSensorSpectrumData(
                libraryItem.MeasurementData.Background, spectrumFormat);
            libraryItemDto.MeasurementData.Foreground = await _spectrumService.GetSensorSpectrumData(
                libraryItem.MeasurementData.Foreground, spectrumFormat);
            return libraryItemDto;
        }

        [HttpPost]
        [Route("factoryItems")]
        public Task AddFactoryLibraryItems(AddFactoryLibraryItemsDto addLibraryItemsDto)
        {
            // Everything below runs in one TransactionScope. Any early return or exception
            // disposes it without Complete.
            using (var transaction = new TransactionScope())
            {
                _log.Info($"POST AddFactoryLibraryItems {addLibraryItemsDto.LibraryItems?.Count} items");
                // A null item list returns before anything is added, so the scope ends without
                // being completed.
                if (addLibraryItemsDto.LibraryItems == null)
                    return Task.CompletedTask;
                var libraryItems = Mapper.Map<IList<LibraryItem>>(addLibraryItemsDto.LibraryItems);
                var spectra = new Dictionary<Spectrum, SpectrumDataDto>();
                // Items are added before their spectra are gathered. The Spectrum entities
                // registered below are therefore the ones held by the added items.
                _libraryService.AddLibraryItems(libraryItems);

                foreach (var libraryItemDto in addLibraryItemsDto.LibraryItems)
                {
                    // Finds the mapped entity with the same Id. First throws when no mapped item
                    // carries the DTO's Id. With duplicate Ids, every DTO resolves to the first
                    // match.
                    var libraryItem = libraryItems.First(l => l.Id == libraryItemDto.Id);
                    PrepereSpectrum(libraryItemDto.MeasurementData.ProcessedSpectrum, libraryItem.MeasurementData.ProcessedSpectrum,
                        spectra);
                }
                // The database save happens before any blob upload. A failing upload then throws
                // before Complete, so the scope is left incomplete.
                SaveChanges();

                foreach (var pair in spectra)
                {
                    AddSpectrumToBlobService(pair.Key, pair.Value);
                }

                transaction.Complete();

                return Task.CompletedTask;
            }
        }

        [HttpPost]
        [Route("spectra")]
        public Task UpdateSpectra(UpdateSpectrasDto updateSpectrasDto)
        {
            // Spectrum payloads collected per Spectrum entity while the items are built. They are
            // uploaded after the save.
            var spectra = new Dictionary<Spectrum, SpectrumDataDto>();
            var libraryItems = new List<LibraryItem>();

            foreach (var item in updateSpectrasDto.UpdateItems)
            {
                // Stub entity holding only the measurement Id and its three spectra. It is what
                // the service receives to update spectra.
                var libraryItem = new LibraryItem
                {
                    Id = item.MeasurementId,
                    MeasurementData = new MeasurementData
                    {
                        Background = Mapper.Map<Spectrum>(item.Background),
                        Foreground = Mapper.Map<Spectrum>(item.Foreground),
                        ProcessedSpectrum = Mapper.Map<Spectrum>(item.ProcessedSpectrum)
                    }
                };
                libraryItems.Add(libraryItem);

                // Null spectrum DTOs are skipped, so only the spectra actually sent are uploaded.
                PrepereSpectrum(item.Background, libraryItem.MeasurementData.Background, spectra);
                PrepereSpectrum(item.Foreground, libraryItem.MeasurementData.Foreground, spectra);
                PrepereSpectrum(item.ProcessedSpectrum, libraryItem.MeasurementData.ProcessedSpectrum, spectra);
            }
            _libraryService.UpdateSpectra(libraryItems);
            SaveChanges();

            foreach (var pair in spectra)
            {
                // Spectra whose Id is still the default value after the save are not uploaded.
                if (pair.Key.Id != default)
                {
                    AddSpectrumToBlobService(pair.Key, pair.Value);
                }
            }

            return Task.CompletedTask;
        }
        
        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/factoryItems")]
        public async Task<IList<FactoryLibraryItemDto>> GetFactoryLibraryItems(string libraryId, int libraryVersion, string filter = null)
        {
            // The filter query value is a JSON-encoded PaginationParameters. A missing filter
            // passes null on, and malformed JSON throws from the deserializer.
            var paginationParameters = filter != null ? JsonConvert.DeserializeObject<PaginationParameters>(filter) : null;

            return await GetFactoryLibraryItems(libraryId, libraryVersion, paginationParameters);
        }

        public async Task<IList<FactoryLibraryItemDto>> GetFactoryLibraryItems(string libraryId, int libraryVersion, PaginationParameters paginationParameters)
        {
            // Looked up only to copy its DefaultLanguage onto every returned item.
            var library = _libraryService.GetLibrary(libraryId, libraryVersion, AccessMode.Read);
            var blobDictionary = new Dictionary<string, byte[]>();
            // Fetches one page of items and fills blobDictionary with their processed-spectrum
            // blobs.
            var items = await GetLibraryItemsAndBlobs(libraryId, libraryVersion, paginationParameters, blobDictionary);

            // Indexes entities by Id to find each DTO's source spectrum id. ToDictionary throws on
            // duplicate item Ids.
            var itemMap = items.ToDictionary(key => key.Id, v => v);
            var factoryLibraryItems = Mapper.Map<IList<FactoryLibraryItemDto>>(items);
            // ToList copies only the references, so setting the language through the copy updates
            // the DTOs in factoryLibraryItems.
            factoryLibraryItems.ToList().ForEach((fi) => fi.DefaultLanguage = library.Data.DefaultLanguage);
            // Declared outside the loop so the catch block can log the id that failed.
            var spectraId = string.Empty;
            foreach (var factoryLibraryItem in factoryLibraryItems)
            {
                spectraId = itemMap[factoryLibraryItem.Id].MeasurementData.ProcessedSpectrum.SpectrumDataId;
                try
                {
                    // A missing or unreadable blob is only logged. The item is still returned,
                    // without spectrum data.
                    if (blobDictionary.ContainsKey(spectraId))
                    {
                        var spectrumData = BlobRepositoryClient.ToObject<SpectrumDataDto>(blobDictionary[spectraId]);
                        factoryLibraryItem.MeasurementData.ProcessedSpectrum.Data = spectrumData.JCampData.ToList();
                        factoryLibraryItem.MeasurementData.ProcessedSpectrum.PeakAmplitudes = spectrumData.PeakAmplitudes;
                        factoryLibraryItem.MeasurementData.ProcessedSpectrum.PeakPositions = spectrumData.PeakPositions;
                    }
                    else
                    {
                        _log.Error($"Spectra is missing for {spectraId}");
                    }
                }
                catch (Exception e)
                {
                    _log.Error($"Could not read spectra {spectraId}", e);
                }
            }

            return factoryLibraryItems;
        }

        /// <summary>
        /// Loads one page of items and downloads the blobs for all their processed spectra in a
        /// single request. The bytes go into the caller's dictionary, keyed by blob Path, so
        /// repeated calls with the same dictionary accumulate pages. Lookups later use
        /// SpectrumDataId as the key, so a blob is found only if its Path carries that value.
        /// </summary>
        private async Task<List<LibraryItem>> GetLibraryItemsAndBlobs(string libraryId, int libraryVersion, PaginationParameters paginationParameters, IDictionary<string, byte[]> blobDictionary)
        {
            // Materialised because the list is walked twice: once for ids here, and later by the
            // caller.
            var items = _libraryService.GetLibraryItems(libraryId, libraryVersion, paginationParameters).ToList();
            var spectrumDataIds = items.Select(i => i.MeasurementData.ProcessedSpectrum.SpectrumDataId).ToList();
            var blobs = await _blobRepositoryClient.GetBlobs(Repository.DefaultTenant, spectrumDataIds, true);
            // GetBlobs gives an enumerator over the response stream: read it once, then dispose it.
            using (blobs) while (blobs.MoveNext())
            {
                var blob = blobs.Current;
                // A path returned twice keeps its last bytes.
                blobDictionary[blob.Path] = blob.Bytes;
            }

            return items;
        }
        
        /// <summary>
        /// Turns a spectrum DTO into the payload that will be stored as a blob, and registers it
        /// under its entity. A null DTO registers nothing. The same entity registered twice keeps
        /// the last payload. All work is synchronous, and the returned task is already completed.
        /// </summary>
        private Task PrepereSpectrum(SpectrumDto dto, Spectrum spectrum, IDictionary<Spectrum, SpectrumDataDto> spectra)
        {
            if (dto == null) return Task.CompletedTask;
            var spectrumData = new SpectrumDataDto
            {
                JCampData = dto.Data.ToArray(),
                PeakAmplitudes = dto.PeakAmplitudes,
                PeakPositions = dto.PeakPositions
            };
            spectra[spectrum] = spectrumData;
            
            return Task.CompletedTask;
        }

        private Task AddSpectrumToBlobService(Spectrum spectrum, SpectrumDataDto data)
        {
            // Blocks until the upload finishes. A failed upload therefore surfaces, wrapped in an
            // AggregateException, in the action that called this.
            _blobRepositoryClient.PutBlob(data, Repository.DefaultTenant, spectrum.SpectrumDataId, true).Wait();
            return Task.CompletedTask;
        }
        
        [HttpPost]
        [Route("{libraryId}/items")]
        public Task<AddLibraryItemsResultDto> AddLibraryItems(string libraryId, AddLibraryItemsDto addLibraryItemsDto)
        {
            _log.Info(
                $"POST AddLibraryItem to {libraryId}, type {addLibraryItemsDto.LibraryItemSource}, {addLibraryItemsDto.ObjectIds?.Count} items");

            try
            {
                IList<string> itemIds;
                IList<string> licensedItemIds;
                // The source decides which of the added items count as licensed.
                switch (addLibraryItemsDto.LibraryItemSource)
                {
                    case Dto.LibraryItemSource.Measurements:
                        itemIds = _libraryService.AddLibraryItemsFromMeasurements(
                            libraryId,
                            addLibraryItemsDto.ObjectIds,
                            GetUserName());
                        // Items copied from measurements are never licensed.
                        licensedItemIds = new List<string>();
                        break;
                    case Dto.LibraryItemSource.Library:
                        // The service reports through the out parameter which of the copied items
                        // are licensed.
                        itemIds = _libraryService.AddLibraryItemsFromLibrary(
                            libraryId,
                            addLibraryItemsDto.ObjectIds,
                            addLibraryItemsDto.FromLibraryId,
                            addLibraryItemsDto.FromLibraryVersion,
                            out licensedItemIds,
                            GetUserName());
                        break;
                    case Dto.LibraryItemSource.SpecStore:
                        itemIds = _libraryService.AddLibraryItemsFromSpecStore(
                            libraryId,
                            addLibraryItemsDto.FromCategoryId,
                            addLibraryItemsDto.ObjectIds,
                            GetUserName());
                        // Every item taken from the spec store is licensed. Both result lists are
                        // the same list instance.
                        licensedItemIds = itemIds;
                        break;
                    default:
                        throw BadRequestException(
                            "Invalid libraryItemSource, {libraryItemSource}.");
                }

                // The save is inside the try, so its not-found and access errors are translated
                // too.
                SaveChanges();
                return Task.FromResult(new AddLibraryItemsResultDto
                {
                    ItemIds = itemIds,
                    LicensedItemIds = licensedItemIds
                });
            }
            catch (ItemNotFoundException e)
            {
                throw NotFoundException(e.Message);
            }
            catch (AccessViolationException e)
            {
                throw ForbiddenException(e.Message);
            }
        }

        [HttpPut]
        [Route("{libraryId}/items/{libraryItemId}")]
        public Task UpdateLibraryItem(string libraryId, string libraryItemId, LibraryItemDto dto)
        {
            _log.Info($"PUT UpdateLibraryItem in {libraryId}, item {libraryItemId}");
            try
            {
                var libraryItem = Mapper.Map<LibraryItem>(dto);
                // Library and item ids from the route replace those in the body.
                libraryItem.LibraryId = libraryId;
                libraryItem.Id = libraryItemId;
                _libraryService.UpdateLibraryItem(libraryItem, GetUserName(), true);
                SaveChanges();
            }
            catch (ItemNotFoundException e)
            {
                throw NotFoundException(e.Message);
            }
            catch (AccessViolationException e)
            {
                throw ForbiddenException(e.Message);
            }

            return Task.CompletedTask;
        }

        [HttpDelete]
        [Route("{libraryId}/items/")]
        public Task RemoveLibraryItems(string libraryId, RemoveLibraryItemsDto dto)
        {
            _log.Info($"POST RemoveLibraryItems from {libraryId}, {dto?.LibraryItemIds?.Count} items");
            try
            {
                // The listed ids are passed as one array, so the service handles the whole removal
                // in a single call.
                _libraryService.RemoveLibraryItems(libraryId, dto.LibraryItemIds.ToArray(), GetUserName());
                SaveChanges();
            }
            catch (ItemNotFoundException e)
            {
                throw NotFoundException(e.Message);
            }
            catch (AccessViolationException e)
            {
                throw ForbiddenException(e.Message);
            }

            return Task.CompletedTask;
        }

        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/licensedItems")]
        public Task<LicensedItemIdListDto> GetLicensedItemIds(string libraryId, int libraryVersion)
        {
            return Task.FromResult(new LicensedItemIdListDto
            {
                LicencedItemIdList = _libraryService.GetLicensedItemIds(libraryId, libraryVersion).ToList()
            });
        }

        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/items/{libraryItemId}/processedSpectrum/{spectrumFormat}")]
        public async Task<SpectrumDto> GetProcessedSpectrum(string libraryId, int libraryVersion, string libraryItemId,
            SpectrumFormat spectrumFormat)
        {
            // A null result means the item has no processed spectrum in that version, which
            // becomes a 404.
            var spectrum = _libraryService.GetProcessedSpectrum(libraryItemId, libraryId, libraryVersion);
            if (spectrum == null)
                throw NotFoundException("Item not found.");

            return await _spectrumService.GetSpectrumData(spectrum, spectrumFormat);
        }

        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/spectra")]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        public async Task<System.Net.Http.HttpResponseMessage> GetSpectraFile(string libraryId,
            int libraryVersion)
        {
            try
            {
                // The send-to-instrument provider decides where generated library files live under
                // the temp root.
                var libraryFilePathProvider =
                    new SendToInstrumentLibraryFilePathProvider(_fileSystem, _log, _libraryTempPath);
                var spectraFilePath = libraryFilePathProvider.GetSpectraFilePath(libraryId, libraryVersion);

                // Generated files act as a disk cache. They are built only when the spectra file
                // is not already present.
                if (!_fileSystem.File.Exists(spectraFilePath))
                {
                    // Regenerates every library file, not only the spectra file. This check uses
                    // the GetSpectraFilePath overload without a title, and CreateLibraryFiles uses
                    // the one with a title. The file is found afterwards only if the provider
                    // returns the same path for both.
                    await CreateLibraryFiles(libraryId, libraryFilePathProvider, libraryVersion);
                }

                // Still missing after generation means the provider wrote no spectra file, which
                // ends as a 404.
                if (!_fileSystem.File.Exists(spectraFilePath))
                    throw new FileNotFoundException("Spectra file not found.");
                return CreateResponse(spectraFilePath);
            }
            catch (FileNotFoundException e)
            {
                throw NotFoundException(e.Message);
            }
        }

        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/substance")]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        public async Task<System.Net.Http.HttpResponseMessage> GetSubstanceInformationFile(string libraryId,
            int libraryVersion, string indicatorLanguage)
        {
            try
            {
                // The indicator language code is converted first, because the substance file path
                // depends on the language.
                var language = LanguageConverter.FromIndicatorLanguage(indicatorLanguage);
                var libraryFilePathProvider =
                    new SendToInstrumentLibraryFilePathProvider(_fileSystem, _log, _libraryTempPath);
                var substanceInformationFilePath =
                    libraryFilePathProvider.GetSubstanceFilePath(libraryId, libraryVersion, language);

                if (!_fileSystem.File.Exists(substanceInformationFilePath))
                {
                    // Generation writes substance files for all of the library's languages, so one
                    // miss fills the cache for every language.
                    await CreateLibraryFiles(libraryId, libraryFilePathProvider, libraryVersion);
                }

                if (!_fileSystem.File.Exists(substanceInformationFilePath))
                    throw new FileNotFoundException("Substance file not found.");
                return CreateResponse(substanceInformationFilePath);
            }
            catch (FileNotFoundException e)
            {
                throw NotFoundException(e.Message);
            }
        }

        [HttpGet]
        [Route("export")]
        public async Task<System.Net.Http.HttpResponseMessage> Export([FromUri] IEnumerable<string> libraryIds)
        {
            try
            {
                // Export files go through their own path provider under the same temp root. They
                // are regenerated on every call, with no existence check.
                var exportFilePathProvider = new ExportLibraryFilePathProvider(_fileSystem, _log, _libraryTempPath);
                List<string> filePaths = new List<string>();
                List<LibraryTitleAndVersion> titlesAndVersions = new List<LibraryTitleAndVersion>();
                // Each key supplies the id and the version of one library to export.
                foreach (var libraryKey in LibraryKey.GetLibraryKeys(libraryIds))
                {
                    // The returned title is kept so the archive can be named after the exported
                    // libraries.
                    var (createdFilePaths, libraryTitle) =
                        await CreateLibraryFiles(libraryKey.Id, exportFilePathProvider, libraryKey.Version);
                    filePaths.AddRange(createdFilePaths);
                    titlesAndVersions.Add(new LibraryTitleAndVersion
                    {
                        Title = libraryTitle,
                        Version = libraryKey.Version
                    });
                }

                // All generated files of all libraries go into one zip stream.
                var content = await _archivingService.CreateStreamContent("application/zip", filePaths,
                    null, false, DetermineExportFileName(titlesAndVersions, Zip));

                return new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.OK)
                {
                    Content = content
                };
            }
            catch (FileNotFoundException e)
            {
                throw NotFoundException(e.Message);
            }
        }

        /// <summary>
        /// Joins the title-and-version entries with underscores, appends the suffix, and replaces
        /// every run of whitespace with one underscore. A name longer than 100 characters becomes
        /// library-export.suffix, but only when several libraries are exported; a single long name
        /// is kept. A serial number is upper-cased and left-padded with zeros to 12 characters as a
        /// prefix, so ab12 gives 00000000AB12_ followed by the name.
        /// </summary>
        private string DetermineExportFileName(IList<LibraryTitleAndVersion> libraryTitlesAndVersions, string suffix,
            string serialNumber = null)
        {
            var fileName = Regex.Replace(
                $"{String.Join("_", libraryTitlesAndVersions)}.{suffix}",
                @"\s+", "_");
            if (fileName.Length > 100 && libraryTitlesAndVersions.Count > 1)
            {
                fileName = $"library-export.{suffix}";
            }
    
            if (serialNumber != null)
            {
                fileName = $"{serialNumber.ToUpper().PadLeft(12, '0')}_{fileName}";
            }

            return fileName;
        }

        /// <summary>
        /// Same rules as DetermineExportFileName, with -results before the suffix and
        /// library-results as the fallback name for long multi-library names.
        /// </summary>
        private string DetermineResultsFileName(IList<LibraryTitleAndVersion> libraryTitlesAndVersions, string suffix)
        {
            var fileName = Regex.Replace(
                $"{String.Join("_", libraryTitlesAndVersions)}-results.{suffix}",
                @"\s+", "_");
            if (fileName.Length > 100 && libraryTitlesAndVersions.Count > 1)
            {
                fileName = $"library-results.{suffix}";
            }

            return fileName;
        }

        /// <summary>
        /// Loads an embedded resource whose manifest name ends with a dot and the given file name.
        /// Single throws when no resource, or more than one, matches.
        /// </summary>
        private NamedBuffer ReadEmbeddedStream(string filename)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resource = assembly.GetManifestResourceNames()
                .Single(c => c.EndsWith($".{filename}"));

            using (var stream = assembly.GetManifestResourceStream(resource))
            {
                // Copies the whole resource into memory so the buffer stays valid after the
                // resource stream is disposed.
                var writer = new MemoryStream();
                stream.CopyTo(writer);
                return new NamedBuffer(filename, writer.ToArray());
            }
        }

        /// <summary>
        /// Opens the file on disk directly and streams it as the body. StreamContent owns the
        /// FileStream and disposes it with the response.
        /// </summary>
        private static System.Net.Http.HttpResponseMessage CreateResponse(string filePath)
        {
            return new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.OK)
            {
                Content = new System.Net.Http.StreamContent(new FileStream(filePath, FileMode.Open))
            };
        }

        /// <summary>
        /// Builds the library's files through the given path provider and returns the paths
        /// actually written, together with the library title. The provider can return a null path
        /// for any file kind, and that file is then skipped. Missing or deleted libraries end as a
        /// 404.
        /// </summary>
        private async Task<(IEnumerable<string>, string)> CreateLibraryFiles(string libraryId,
            ILibraryFilePathProvider libraryFilePathProvider, int? libraryVersion = null)
        {
            List<string> createdFiles = new List<string>();
            var library = _libraryService.GetLibrary(libraryId, libraryVersion, null, GetUserName());
            if (library == null || library.Library.State == LibraryState.Deleted)
                throw NotFoundException("Item not found.");

            // Loads every language variant of the same version in parallel on thread-pool tasks.
            // WhenAll keeps the results in the order of Languages.
            var libraryLanguages =
                await Task.WhenAll(library.Languages.Select(
                    (language) =>
                    {
                        return Task.Factory.StartNew(() =>
                            _libraryService.GetLibrary(libraryId, library.Library.Version, language, GetUserName()));
                    }));

            _log.Info($"Getting items for {library.LanguageSpecificData.Title}...");
            var items = new List<LibraryItem>();
            var blobDictionary = new Dictionary<string, byte[]>();
            // Pages through items 100 at a time, starting after the items already read. For
            // example, with ItemCount 250, pages start at 0, 100 and 200, return 100, 100 and 50
            // items, and the loop stops at 250. An empty page also stops it early.
            do
            {
                // The same blob dictionary is passed to every page, so it ends up holding the
                // spectra of all exported items.
                var result = await GetLibraryItemsAndBlobs(library.Library.Id, library.Library.Version,
                    new PaginationParameters {FromIndex = items.Count, Length = 100}, blobDictionary);
                if (result.Count == 0) break;
                items.AddRange(result);
            } while (items.Count < library.ItemCount);

            _log.Info($"Exporting {items.Count} items");

            var headFilePath =
                libraryFilePathProvider.GetHeadFilePath(libraryId, library.LanguageSpecificData.Title,
                    library.Library.Version);
            // The head file is written from the library metadata alone.
            if (headFilePath != null)
            {
                _libraryExportService.WriteHeadFile(headFilePath, library);
                createdFiles.Add(headFilePath);
            }

            var spectraFilePath = libraryFilePathProvider.GetSpectraFilePath(libraryId, library.LanguageSpecificData.Title,
                library.Library.Version);
            if (spectraFilePath != null)
            {
                // The spectra file needs the items and their blob bytes, which were loaded above.
                _libraryExportService.WriteSpectraFile(spectraFilePath, library, items, blobDictionary);
                createdFiles.Add(spectraFilePath);
            }
            foreach (var otherlibrary in libraryLanguages)
            {
                // Variants that are null or deleted get no substance file.
                if (otherlibrary != null && otherlibrary.Library.State != LibraryState.Deleted)
                {
                    // Every substance path uses the main library's title and version. Only the
                    // language differs per variant.
                    var substanceInformationFilePath = libraryFilePathProvider.GetSubstanceFilePath(libraryId,
                        library.LanguageSpecificData.Title, library.Library.Version, otherlibrary.LanguageSpecificData.Language);
                    if (substanceInformationFilePath != null)
                    {
                        // Each substance file combines the main library with one language variant,
                        // over the same items and blobs.
                        _libraryExportService.WriteSubstanceFile(substanceInformationFilePath, library, otherlibrary, items, blobDictionary);
                        createdFiles.Add(substanceInformationFilePath);
                    }
                }
            }

            return (createdFiles.AsEnumerable(), library.LanguageSpecificData.Title);
        }
    }
}
