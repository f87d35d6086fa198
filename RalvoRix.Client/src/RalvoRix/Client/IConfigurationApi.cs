/*
 * Declares a RestEase client for indicator configurations and settings. Of the two Post overloads,
 * one sends only the configuration body, while the other also puts the indicator id in the path.
 */
using System.Threading.Tasks;
using RestEase;
using RalvoRix.Dto;

namespace RalvoRix.Client
{
	public interface IConfigurationApi
	{
		[Get("/api/configurations/indicator/{indicatorId}")]
		Task<IndicatorConfigurationDto> Get([Path] string indicatorId);

		[Get("/api/configurations/settings/{indicatorId}")]
		Task<SettingsDto> GetSettings([Path] string indicatorId);

		/// <summary>
		/// Sends no body, so the indicator id in the path is the only input.
		/// </summary>
		[Post("/api/configurations/synchronize/{indicatorId}")]
		Task Synchronize([Path] string indicatorId);

		[Post("/api/configurations/")]
		Task Post([Body] IndicatorConfigurationDto indicatorConfigurationDto);

		[Post("/api/configurations/settings/{indicatorId}")]
		Task Post([Path] string indicatorId, [Body] SettingsDto settingsDto);
	}
}
