/*
 * Reads categories and library items from the spec store database and copies chosen items into the
 * tenant database. The copy runs in a set order. First, libraries and items are added or completed
 * through tenant repositories. Then one save goes through the unit of work. Only after that are
 * the spectrum blobs copied, using spectrum ids read after the save. Items already existing in the
 * tenant without the PartialMirror flag are left alone. Audit records are written only when an
 * audit entry exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BlobRepositoryService.Client;
using DorriNo.Common.Audit;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using log4net;
using MeasurementService.Db.Data;
using MeasurementService.Db.Models;
using MeasurementService.Db.Repositories;
using AuditLogService.Db.Data;
using AuditLogService.Extensions;

namespace MeasurementService.Services.Private
{
  [InstancePerRequest]
  class SpecStoreService : ISpecStoreService
  {
    /// <summary>
    /// This repository is resolved once in the constructor as read-only on the spec store, unlike
    /// the other repositories, which are requested per call.
    /// </summary>
    private readonly ICategoryRepository categoryRepository;
    private readonly Func<AccessMode, DatabaseType, ILibraryItemRepository> libraryItemRepositoryProvider;
    private readonly Func<AccessMode, DatabaseType, ILibraryRepository> libraryRepositoryProvider;
    private readonly TenantUnitOfWork<MeasurementDbContext> unitOfWork;
    private readonly IBlobRepositoryClient blobRepositoryClient;

    private readonly IAuditContext _auditContext;
    private readonly ILog log;

    public SpecStoreService(
      Func<AccessMode, DatabaseType, ILibraryItemRepository> libraryItemRepositoryProvider,
      Func<AccessMode, DatabaseType, ICategoryRepository> categoryRepositoryProvider,
      Func<AccessMode, DatabaseType, ILibraryRepository> libraryRepositoryProvider,
      TenantUnitOfWork<MeasurementDbContext> unitOfWork,
      IBlobRepositoryClient blobRepositoryClient,
      IAuditContext auditContext,
      ILog log)
    {
      this.libraryItemRepositoryProvider = libraryItemRepositoryProvider;
      this.libraryRepositoryProvider = libraryRepositoryProvider;
      this.unitOfWork = unitOfWork;
      this.blobRepositoryClient = blobRepositoryClient;

      this._auditContext = auditContext;
      this.log = log;
      categoryRepository = categoryRepositoryProvider(AccessMode.ReadOnly, DatabaseType.SpecStore);
    }

    private void AuditLibrary(Library library)
    {
      var auditEntry = _auditContext.Entry;
      if (auditEntry == null)
      {
        return;
      }

      auditEntry.AddEntity(Entity.Types.Library, library.Id, library.Version, library.State.ToString(), library);
    }

    private void AuditLibraryItem(LibraryItem libraryItem)
    {
      var auditEntry = _auditContext.Entry;
      if (auditEntry == null)
      {
        return;
      }

      // Library items are audited without a version.
      auditEntry.AddEntity(Entity.Types.LibraryItem, libraryItem.Id, null, libraryItem.State.ToString(), libraryItem);
    }

    public IList<CategoryWithCount> GetCategories()
    {
      // Categories come back sorted by name.
      return categoryRepository.GetCategories().OrderBy(c => c.Name).ToList();
    }

    public IList<LibraryItemWithLanguage> GetItems(string categoryId, string language)
    {
      return libraryItemRepositoryProvider(AccessMode.ReadOnly, DatabaseType.SpecStore).GetCategoryItems(categoryId, language).ToList();
    }

    public LibraryItemWithLanguage GetCategoryItem(string categoryId, string libraryItemId, string language)
    {
      return libraryItemRepositoryProvider(AccessMode.ReadOnly, DatabaseType.SpecStore).GetCategoryItem(categoryId, libraryItemId, language);
    }

    public void CopyItemsToTenant(string categoryId, IList<string> specStoreItemIdsToAdd)
    {
      log.Debug($"Copy {specStoreItemIdsToAdd.Count} items in category {categoryId} to tenant.");

      var specStoreLibraryItemRepository = libraryItemRepositoryProvider(AccessMode.ReadOnly, DatabaseType.SpecStore);
      var libraryItemRepository = libraryItemRepositoryProvider(AccessMode.ReadWrite, DatabaseType.TenantDatabase);
      var libraryRepository = libraryRepositoryProvider(AccessMode.ReadWrite, DatabaseType.TenantDatabase);

      // Loads the requested items of this category from the spec store, with their data.
      var specStoreItems = specStoreLibraryItemRepository.GetCategoryItemsWithData(categoryId, specStoreItemIdsToAdd).ToList();
      // The map is keyed by spec store blob path, so if a path repeats, only the last spectrum
      // object is kept for that path.
      var spectrums = new Dictionary<string, Spectrum>();

      foreach (var specStoreItem in specStoreItems)
      {
        // Replaces the item's library with the tenant's library of the same id and version,
        // creating that library when none exists.
        specStoreItem.Library = GetOrCreateLibrary(specStoreItem.Library, libraryRepository);
        AuditLibrary(specStoreItem.Library);

        // Looks up the tenant copy by library id, library version and item id.
        var tenantItem = libraryItemRepository.GetLibraryItem(specStoreItem.LibraryId, specStoreItem.LibraryVersion, specStoreItem.Id, false);
        // The spec store's blob path, taken before the tenant's save gives the spectrum its tenant id.
        var specStoreSpectrumDataId = specStoreItem.MeasurementData.ProcessedSpectrum.SpectrumDataId;

        if (tenantItem == null)
        {
          log.Debug($"Spec store item {specStoreItem.Id} for library {specStoreItem.LibraryId}/{specStoreItem.LibraryVersion} does not exist. Adding.");
          // Items new to the tenant are stored as Mirror.
          specStoreItem.State = LibraryItemState.Mirror;
          libraryItemRepository.Add(specStoreItem);
          spectrums[specStoreSpectrumDataId] = specStoreItem.MeasurementData.ProcessedSpectrum;
          AuditLibraryItem(specStoreItem);
          continue;
        }

        // An existing item is updated only when its state has the PartialMirror flag. Any other
        // existing item is skipped, and its spectrum is not copied.
        if (tenantItem.State.HasFlag(LibraryItemState.PartialMirror))
        {
          log.Debug($"Spec store item {specStoreItem.Id} for library {specStoreItem.LibraryId}/{specStoreItem.LibraryVersion} already exists, but is not complete. Updating.");

          // The tenant row is kept, while its categories, measurement data and substance data are
          // replaced by the spec store versions and its state is raised to Mirror.
          tenantItem.State = LibraryItemState.Mirror;
          tenantItem.Categories = specStoreItem.Categories;
          tenantItem.MeasurementData = specStoreItem.MeasurementData;
          tenantItem.SubstanceData = specStoreItem.SubstanceData;
          tenantItem.SubstanceLanguageSpecificData = specStoreItem.SubstanceLanguageSpecificData;

          libraryItemRepository.Update(tenantItem);
          spectrums[specStoreSpectrumDataId] = specStoreItem.MeasurementData.ProcessedSpectrum;
          AuditLibraryItem(tenantItem);
        }
      }

      // One save covers every library and item added or updated in the loop. If it throws, no
      // blobs are copied.
      unitOfWork.SaveChanges();

      // Each spec store path maps to the spectrum's tenant id, where SpectrumService reads it
      // (target first, then the spec store as source).
      var spectrumIds = spectrums.ToDictionary(key => key.Key, value => value.Value.SpectrumDataId);
      // Wait blocks until all blobs are copied and wraps any failure in an AggregateException.
      blobRepositoryClient.CopyBlobs(Repository.DefaultTenant, Repository.SpecStore, spectrumIds, false, true).Wait();
    }

    /// <summary>
    /// Returns the tenant library with the same id and version if there is one. Otherwise the spec
    /// store library object itself is stripped of checkout, data, language data and item list, set
    /// to Mirror, added and audited.
    /// </summary>
    private Library GetOrCreateLibrary(Library library, ILibraryRepository libraryRepository)
    {
      var existingLibrary = libraryRepository.Get(library.Id, library.Version);
      if (existingLibrary != null)
      {
        return existingLibrary;
      }

      library.CheckedOutTo = null;
      library.Data = null;
      library.LanguageSpecificData = null;
      library.LibraryItems = null;
      library.State = LibraryState.Mirror;

      // The library is added with an empty user name.
      libraryRepository.Add(library, "", false);
      AuditLibrary(library);

      return library;
    }
  }
}
