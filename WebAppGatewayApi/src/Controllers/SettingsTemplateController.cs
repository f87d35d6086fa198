/*
 * Forwards settings-template create, list, read and delete requests to the RalvoRix template API,
 * mapping between web DTOs and service DTOs with AutoMapper.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using RalvoRix.Client;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Audit;
using WebAppGatewayApi.Indicators.Dto;
using AutoMapper;
using RalvoRix.Dto;

namespace WebAppGatewayApi.Controllers
{
	[RoutePrefix("api/settingstemplates")]
	public class SettingsTemplateController : DorriNoApiController
	{
		private readonly ISettingsTemplateApi settingsTemplateApi;

		public SettingsTemplateController(
			ISettingsTemplateApi settingsTemplateApi)
		{
			this.settingsTemplateApi = settingsTemplateApi;
		}

		[Route("")]
		[Audit]
		public async Task Post([FromBody] SettingsTemplateWebDto settingsTemplateDto)
		{
			await this.settingsTemplateApi.Post(Mapper.Map<SettingsTemplateDto>(settingsTemplateDto));
		}

		[Route("list")]
		public async Task<IEnumerable<SettingsTemplateWebDto>> GetTemplates()
		{			
            var result = await this.settingsTemplateApi.GetTemplates();
            // Select is lazy, so each template is mapped only when the returned sequence is
            // enumerated during response serialization.
            return result.Select(Mapper.Map<SettingsTemplateWebDto>);
		}
		
		/// <summary>
		/// Three actions share the empty route; Web API tells them apart by the Post, Get and
		/// Delete name prefixes, and templateName comes from the query string.
		/// </summary>
		[Route("")]
		public async Task<SettingsTemplateWebDto> GetTemplate(string templateName)
		{
			var result = await this.settingsTemplateApi.GetTemplate(templateName);
			return Mapper.Map<SettingsTemplateWebDto>(result);
		}
		
		[Route("")]
		[Audit]
		public async Task DeleteTemplate(string templateName)
		{
			await this.settingsTemplateApi.DeleteTemplate(templateName);
		}
	}
}
