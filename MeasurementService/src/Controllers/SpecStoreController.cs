/*
 * Serves read-only catalogue queries: the category list, a category's items in a given language,
 * and one item with its spectrum points. Each action passes its route values to specStoreService
 * and maps the results to DTOs with AutoMapper's static Mapper. The detail action also asks
 * spectrumService for the item's processed-spectrum points from the SpecStore blob repository. The
 * controller keeps no state beyond the two injected services.
 */
using AutoMapper;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Authorization;
using MeasurementService.Db.Models;
using MeasurementService.Dto;
using MeasurementService.Models;
using MeasurementService.Services;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using BlobRepositoryService.Client;

namespace MeasurementService.Controllers
{
    /// <summary>
    /// Reference-spectrum catalogue. Every call requires a tenant.
    /// </summary>
    [AuthorizationTenantRequired]
    [RoutePrefix("api/specStore")]
    public class SpecStoreController : DorriNoApiController
    {
        private readonly ISpecStoreService specStoreService;
        private readonly ISpectrumService spectrumService;

        public SpecStoreController(ISpecStoreService specStoreService, ISpectrumService spectrumService)
        {
            this.specStoreService = specStoreService;
            this.spectrumService = spectrumService;
        }

        [HttpGet]
        [Route("categories")]
        public IEnumerable<CategoryDto> GetCategories()
        {
            return Mapper.Map<IEnumerable<CategoryDto>>(specStoreService.GetCategories());
        }

        [HttpGet]
        [Route("{categoryId}/items")]
        public IEnumerable<SpecStoreItemInfoDto> GetCategoryItems(string categoryId, string language, [FromUri] FilterParameters parameters)
        {
            // Items are returned in the requested language.
            return Mapper.Map<IEnumerable<SpecStoreItemInfoDto>>(specStoreService.GetItems(categoryId, language));
        }

        [HttpGet]
        [Route("{categoryId}/items/{specStoreItemId}")]
        public async Task<LibraryItemDetailsDto> GetCategoryItem(string categoryId, string specStoreItemId, string language)
        {
            var libraryItem = specStoreService.GetCategoryItem(categoryId, specStoreItemId, language);
            // A missing item becomes a 404 here, before any blob read is attempted, so an unknown
            // id costs only the catalogue lookup.
            if (libraryItem == null)
            {
                throw NotFoundException("Item not found.");
            }

            // Catalogue spectra are read from the Libraries blob repository, not from the
            // Measurements repository.
            var points = await spectrumService.GetSpectrumPoints(libraryItem.MeasurementData.ProcessedSpectrum, Repository.SpecStore);

            // Item and Points come from the same catalogue entry, but Points holds only its
            // processed spectrum, not any other spectra.
            return new LibraryItemDetailsDto
            {
                Item = Mapper.Map<LibraryItemDto>(libraryItem),
                Points = points,
            };
        }
    }
}
