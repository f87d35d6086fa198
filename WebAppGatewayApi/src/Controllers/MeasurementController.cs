/*
 * Forwards measurement requests to the injected measurement API and converts its results to web
 * DTOs with the static AutoMapper mapper. Listing, single lookup and update each make one
 * downstream call. The processed-spectrum action makes two calls per measurement and joins their
 * results into one list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using AutoMapper;
using DorriNo.Common.Json;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Audit;
using log4net;
using MeasurementService.Client;
using MeasurementService.Dto;
using WebAppGatewayApi.Converters;
using WebAppGatewayApi.Measurement.Dto;

namespace WebAppGatewayApi.Controllers
{
	[RoutePrefix("api/measurements")]
	public class MeasurementController : DorriNoApiController
	{
		private readonly ILog _log;
		private readonly IMeasurementApi _measurementApi;
		private readonly IJsonHelper _jsonHelper;

		public MeasurementController(
			ILog log,
			IMeasurementApi measurementApi,
			IJsonHelper jsonHelper)
		{
			_log = log;
			_measurementApi = measurementApi;
			_jsonHelper = jsonHelper;
		}

		[HttpGet]
		[Route("list")]
		public async Task<MeasurementInfoListWebDto> GetMeasurementInfoList(
			int fromIndex = 0,
			int length = int.MaxValue,
			string orderBy = "time",
			bool orderByDesc = false,
			string filter = null)
		{
			// Paging, ordering and filter values pass through unchanged; with the defaults the
			// request asks for every entry from index 0 (length int.MaxValue), sorted by time
			// ascending.
			var measurementInfoList = await _measurementApi.GetMeasurementInfoList(
				fromIndex,
				length,
				orderBy,
				orderByDesc,
				filter);
			return Mapper.Map<MeasurementInfoListWebDto>(measurementInfoList);
		}

		[HttpGet]
		[Route("{measurementId}")]
		public async Task<MeasurementDetailsWebDto> GetMeasurement(string measurementId)
		{
			var desc = await _measurementApi.GetMeasurement(measurementId);
			var result = Mapper.Map<MeasurementDetailsWebDto>(desc);
			return result;
		}

		[HttpPut]
		[Route("{measurementId}")]
		[Audit]
		public async Task UpdateMeasurement(string measurementId, UpdateMeasurementWebDto dto)
		{
			_log.Info($"PUT UpdateMeasurement {measurementId}");
			// The request DTO is logged before mapping, so the log shows what the client sent
			// rather than the downstream shape.
			_log.Debug($"UpdateMeasurementWebDto: {_jsonHelper.Serialize(dto)}");
			var updateMeasurementDto = Mapper.Map<UpdateMeasurementDto>(dto);
			await _measurementApi.UpdateMeasurement(measurementId, updateMeasurementDto);
		}

		[HttpPost]
		[Route("processedSpectrums/{spectrumFormat}")]
		public async Task<IEnumerable<MeasurementWithSpectrumDto>> GetProcessedSpectrums(string[] measurementIds, string spectrumFormat)
		{
			var data = new List<MeasurementWithSpectrumDto>();

			// Ids are handled one at a time with two awaited calls each, so three ids mean six
			// sequential calls and the results keep the input order; a null array throws on
			// enumeration.
			foreach (var mId in measurementIds)
			{
                var spectrum = await _measurementApi.GetProcessedSpectrum(mId, spectrumFormat);

				var measurement = await _measurementApi.GetMeasurement(mId);

                data.Add(spectrum.ToMesaurementWithSpectrumModel (measurement.MeasurementData));
			}

			return data;
		}
	}
}
