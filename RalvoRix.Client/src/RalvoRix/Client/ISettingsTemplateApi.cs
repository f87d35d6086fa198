/*
 * Declares a RestEase client for named settings templates. Reading and deleting pass the name as a
 * query parameter, while listing and saving use fixed routes.
 */
using RalvoRix.Dto;
using System.Threading.Tasks;
using RestEase;
using System.Collections.Generic;

namespace RalvoRix.Client
{
	public interface ISettingsTemplateApi
	{
		[Post("/api/settingstemplates")]
		Task Post([Body] SettingsTemplateDto settingsTemplateDto);

		[Get("/api/settingstemplates/list")]
		Task<IEnumerable<SettingsTemplateDto>> GetTemplates();

		[Get("/api/settingstemplates")]
		Task<SettingsTemplateDto> GetTemplate([Query] string templateName);

		[Delete("/api/settingstemplates")]
		Task DeleteTemplate([Query] string templateName);
	}
}
