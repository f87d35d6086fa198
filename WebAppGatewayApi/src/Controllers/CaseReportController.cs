/*
 * Exposes case report endpoints under api/caseReport and translates between web DTOs and the case
 * report service's DTOs with the static AutoMapper Mapper. Writes are mapped and sent on to the
 * case report service. An update first loads the stored report and hands it to the mapping.
 * Reading one report maps the header, then rebuilds its item list, loading each measurement or
 * image capture from its own service so that item carries the loaded data. Create, update, print
 * and remove are marked with Audit.
 */
using CaseReportService.Client;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Audit;
using DorriNo.Common.Web.Validation;
using MeasurementService.Client;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using WebAppGatewayApi.CaseReport.Dto;

namespace WebAppGatewayApi.Controllers
{
    [RoutePrefix("api/caseReport")]
    public class CaseReportController : DorriNoApiController
    {
        private readonly ICaseReportApi _caseReportApi;
        private readonly IMeasurementApi _measurementApi;
        private readonly IImageCaptureApi _imageCaptureApi;

        public CaseReportController(ICaseReportApi caseReportApi, IMeasurementApi measurementApi, IImageCaptureApi imageCaptureApi)
        {
            _caseReportApi = caseReportApi;
            _measurementApi = measurementApi;
            _imageCaptureApi = imageCaptureApi;
        }

        [HttpPost]
        [Route("")]
        [CheckModelForNull]
        [Audit]
        public async Task<CaseReportService.Dto.AddCaseReportResultDto> AddCaseReport(CaseReportWebDto dto)
        {
            var caseReportDto = AutoMapper.Mapper.Map<CaseReportService.Dto.CaseReportDto>(dto);

            return await _caseReportApi.AddCaseReport(caseReportDto);
        }

        [HttpPut]
        [Route("")]
        [CheckModelForNull]
        [Audit]
        public async Task<CaseReportService.Dto.UpdateCaseReportResultDto> UpdateCaseReport(CaseReportWebDto dto)
        {
            // The stored report is fetched with no version and given to the mapping under the key
            // "org", so the map can read the existing report while building the updated one.
            var originalCaseReportDto = await _caseReportApi.GetCaseReport(dto.Id, null);

            var caseReportDto = AutoMapper.Mapper.Map<CaseReportService.Dto.CaseReportDto>(dto, o => o.Items["org"] = originalCaseReportDto);

            return await _caseReportApi.UpdateCaseReport(caseReportDto);
        }


        [HttpGet]
        [Route("list")]
        public async Task<CaseReportInfoListWebDto> GetCaseReportInfoList()
        {
            var caseReportInfoList = await _caseReportApi.GetCaseReportInfoList();

            return AutoMapper.Mapper.Map<CaseReportInfoListWebDto>(caseReportInfoList);
        }

        [HttpPost]
        [Route("print")]
        [Audit]
        public async Task PrintCaseReport(string caseReportId)
        {
            // caseReportId is a simple type, so Web API binds it from the query string, not from
            // the request body.
            await _caseReportApi.PrintCaseReport(caseReportId);
        }

        [HttpGet]
        [Route("{caseReportId}/{caseReportVersion?}")]
        public async Task<CaseReportWebDto> GetCaseReport(string caseReportId, int? caseReportVersion = null)
        {
            var caseReportDto = await _caseReportApi.GetCaseReport(caseReportId, caseReportVersion);

            var caseReportWebDto = AutoMapper.Mapper.Map<CaseReportWebDto>(caseReportDto);
            // Version is assigned from the service result after mapping, so whatever the map
            // produced for it is overwritten.
            caseReportWebDto.Version = caseReportDto.Version;
            // Items is replaced with an empty list that the loop fills, so any items the map
            // produced are discarded in favour of the typed ones built below.
            caseReportWebDto.Items = new List<CaseReportItemWebDto>();

            // Each item is awaited in turn: a report with three measurement items makes three
            // sequential measurement calls, and the list keeps the service's item order.
            foreach (var item in caseReportDto.Items)
            {
                CaseReportItemWebDto caseReportItemWebDto;

                // Measurement and image capture items are added as their derived web types with
                // Data filled, and any other item type is mapped to the base type with no extra
                // call.
                switch (item.ItemType)
                {
                    case CaseReportService.Dto.CaseReportItemType.Measurement:
                        var caseReporMeasurementItemWebDto = AutoMapper.Mapper.Map<CaseReportMeasurementItemWebDto>(item);
                        // ItemValue is used as the measurement id, and the item's Version, which
                        // may be null, is passed on to choose which version to load.
                        caseReporMeasurementItemWebDto.Data = await GetMeasurement(item.ItemValue, item.Version);
                        caseReportItemWebDto = caseReporMeasurementItemWebDto;
                        break;

                    case CaseReportService.Dto.CaseReportItemType.ImageCapture:
                        var caseReporImageCaptureItemWebDto = AutoMapper.Mapper.Map<CaseReportImageCaptureItemWebDto>(item);
                        // Image captures are looked up by ItemValue alone, with no version.
                        caseReporImageCaptureItemWebDto.Data = await GetImageCapture(item.ItemValue);
                        caseReportItemWebDto = caseReporImageCaptureItemWebDto;
                        break;

                    default:
                        caseReportItemWebDto = AutoMapper.Mapper.Map<CaseReportItemWebDto>(item);
                        break;
                };

                caseReportWebDto.Items.Add(caseReportItemWebDto);
            }

            return caseReportWebDto;
        }

        [HttpDelete]
        [Route("{caseReportId}")]
        [Audit]
        public async Task RemoveCaseReport(string caseReportId)
        {
            await _caseReportApi.RemoveCaseReport(caseReportId);
        }

        private async Task<Measurement.Dto.MeasurementDetailsWebDto> GetMeasurement(string measurementId, int? version)
        {
            var measurementDetailsDto = await _measurementApi.GetMeasurement(measurementId, version);

            return AutoMapper.Mapper.Map<Measurement.Dto.MeasurementDetailsWebDto>(measurementDetailsDto);
        }

        private async Task<ImageCapture.Dto.ImageCaptureWebDto> GetImageCapture(string imageCaptureId)
        {
            var imageCaptureDto = await _imageCaptureApi.GetImageCapture(imageCaptureId);

            return AutoMapper.Mapper.Map<ImageCapture.Dto.ImageCaptureWebDto>(imageCaptureDto);
        }
    }
}
