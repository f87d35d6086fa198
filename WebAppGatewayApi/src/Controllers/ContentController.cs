/*
 * Serves page content and a custom logo file under api/content. Content routes pass straight
 * through to the content service. The {file} routes first copy the caller's token into the shared
 * user context and then read, replace or clear the logo through the logo service. Only the name
 * equal to CustomLogoFileName is handled: any other name gives not-found on GET and does nothing
 * on POST.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using DorriNo.Common.Token;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Audit;
using WebAppGatewayApi.Dto;
using WebAppGatewayApi.Services;

namespace WebAppGatewayApi.Controllers
{
	[RoutePrefix("api/content")]
	public class ContentController : DorriNoApiController
	{
		private readonly IContentService contentService;
		private readonly ICustomLogoService customLogoService;
		private readonly IUserContext userContext;

		public ContentController(
			IContentService contentService,
			ICustomLogoService customLogoService,
			IUserContext userContext)
		{
			this.contentService = contentService;
			this.customLogoService = customLogoService;
			this.userContext = userContext;
		}

		[HttpGet]
		[Route("")]
		public async Task<PageContentDto> GetPageContent(string language = null)
		{
			// The three fetches run one after another rather than concurrently. Header and user
			// guide are left out of the combined result.
			return new PageContentDto
			{
				News = await GetNews(language),
				Videos = await GetVideos(language),
				Footer = await GetFooter(language),
			};
		}

		[HttpGet]
		[Route("news")]
		public async Task<IEnumerable<ContentItemDto>> GetNews(string language = null)
		{
			return await contentService.GetNews();
		}

		[HttpGet]
		[Route("item/{id}")]
		public async Task<ContentItemDto> GetItem(string id, string language = null)
		{
			return await contentService.GetItem(id);
		}

		[HttpGet]
		[Route("videos")]
		public async Task<IEnumerable<ContentItemDto>> GetVideos(string language = null)
		{
			return await contentService.GetVideos();
		}

		[HttpGet]
		[Route("footer")]
		public async Task<ContentItemDto> GetFooter(string language = null)
		{
			return await contentService.GetFooter();
		}

		[HttpGet]
		[Route("header")]
		public async Task<ContentItemDto> GetHeader(string language = null)
		{
			return await contentService.GetHeader();
		}

		[HttpGet]
		[Route("userguide")]
		public async Task<ContentItemDto> GetUserGuide(string language = null)
		{
			return await contentService.GetUserGuide();
		}

		[HttpGet]
		[Route("{file}")]
		public async Task<HttpResponseMessage> GetFile(string file, string token)
		{
			// The query-string token is assigned even when it is null, unlike AddFile, which keeps
			// the existing token when none is sent.
			userContext.Token = token;

			var bytes = await GetFileImpl(file);
			// A null result covers both an unrecognised file name and a logo service that returned
			// no bytes, and both become a not-found error.
			if (bytes == null)
			{
				throw NotFoundException("Item not found.");
			}

			var httpResponseMessage = this.Request.CreateResponse(HttpStatusCode.OK);
			// The bytes are returned raw, and no content type is set here.
			httpResponseMessage.Content = new ByteArrayContent(bytes);
			return httpResponseMessage;
		}

		private async Task<byte[]> GetFileImpl(string file)
		{
			// String == is an ordinal, case-sensitive match, so "Logo.png" does not match
			// "logo.png".
			if (file == customLogoService.CustomLogoFileName)
			{
				return await customLogoService.GetCustomLogo();
			}

			return null;
		}

		[HttpPost]
		[Route("{file}")]
		[Audit]
		public async Task AddFile(string file, string token = null)
		{
			if (token != null)
			{
				userContext.Token = token;
			}

			// The body decides the action. Multipart uploads the first part, URL-encoded form data
			// is rejected with 415, and anything else, including an empty body, clears the logo.
			if (Request.Content.IsMimeMultipartContent())
			{
				var provider = await Request.Content.ReadAsMultipartAsync();
				// Only the first part is read and any others are ignored. First() throws if the
				// multipart body has no parts.
				var bytes = await provider.Contents.First().ReadAsByteArrayAsync();
				await AddFileImpl(file, bytes);
			}
			else if (Request.Content.IsFormData())
			{
				throw CustomException(HttpStatusCode.UnsupportedMediaType, "Error.");
			}
			else
			{
				await RemoveFileImpl(file);
			}
		}

		private async Task AddFileImpl(string file, byte[] bytes)
		{
			try
			{
				if (file == customLogoService.CustomLogoFileName)
				{
					await customLogoService.SetCustomLogo(bytes);
				}
			}
			catch (System.UnauthorizedAccessException)
			{
				throw UnauthorizedException("Unauthorized.");
			}
		}

		private async Task RemoveFileImpl(string file)
		{
			try
			{
				if (file == customLogoService.CustomLogoFileName)
				{
					await customLogoService.ClearCustomLogo();
				}
			}
			catch (System.UnauthorizedAccessException)
			{
				throw UnauthorizedException("Unauthorized.");
			}
		}
	}
}
