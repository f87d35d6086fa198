/*
 * Serves the spec store's categories, category items and single item details by delegating to the
 * injected spec store API.
 */
using MeasurementService.Client;
using System.Threading.Tasks;
using DorriNo.Common.Web;
using System.Collections.Generic;
using System.Collections;
using MeasurementService.Dto;
using System.Web.Http;
using WebAppGatewayApi.Measurement.Dto;
using AutoMapper;

namespace WebAppGatewayApi.Controllers
{
	[RoutePrefix("api/specStore")]
	public class SpecStoreController : DorriNoApiController
	{
		private readonly ISpecStoreApi specStoreApi;

		public SpecStoreController(ISpecStoreApi specStoreApi)
		{
			this.specStoreApi = specStoreApi;
		}

		[HttpGet]
		[Route("categories")]
		public async Task<IEnumerable<CategoryDto>> GetCategories()
		{
			return await this.specStoreApi.GetCategories();
		}

		[HttpGet]
		[Route("{categoryId}/items")]
		public async Task<IEnumerable<SpecStoreItemInfoDto>> GetCategoryItems(
			string categoryId, 
			string language,
			[FromUri]FilterParameters parameters)
		{
			// language and the properties of the FilterParameters object bind from query
			// parameters; both pass through to the API unchanged.
			return await this.specStoreApi.GetCategoryItems(categoryId, language, parameters);
		}

		[HttpGet]
		[Route("{categoryId}/items/{specStoreItemId}")]
		public async Task<LibraryItemDetailsWebDto> GetCategoryItem(string categoryId, string specStoreItemId, string language)
		{
			var result = await this.specStoreApi.GetCategoryItem(categoryId, specStoreItemId, language);
			// Only the single-item details are mapped to a web DTO; the list actions return the
			// service DTOs as they are.
			return Mapper.Map<LibraryItemDetailsWebDto>(result);
		}
	}
}
