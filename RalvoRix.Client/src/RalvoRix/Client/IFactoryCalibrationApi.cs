/*
 * Declares a RestEase client that reads and stores an indicator's factory calibration, addressing
 * both by indicator id in the path.
 */
using System.Threading.Tasks;
using RestEase;
using RalvoRix.Dto;

namespace RalvoRix.Client
{
	public interface IFactoryCalibrationApi
	{
		[Get("/api/factorycalibrations/indicator/{indicatorId}")]
		Task<IndicatorFactoryCalibrationDto> Get([Path] string indicatorId);

		[Post("/api/factorycalibrations/indicator/{indicatorId}")]
		Task Post([Path] string indicatorId, [Body] IndicatorFactoryCalibrationDto file);
	}

}
