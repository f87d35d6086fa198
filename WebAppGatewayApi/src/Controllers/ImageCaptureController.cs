/*
 * Exposes image capture endpoints under api/imageCapture that list, read, download and update
 * captures through the measurement service client. It maps between the client's DTOs and the web
 * DTOs. Updates fetch the stored capture first so that the mapping can draw on it.
 */
using DorriNo.Common.Token;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Audit;
using DorriNo.Common.Web.Validation;
using MeasurementService.Client;
using MeasurementService.Dto;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using WebAppGatewayApi.ImageCapture.Dto;

namespace WebAppGatewayApi.Controllers
{
    [RoutePrefix("api/imageCapture")]
    public class ImageCaptureController : DorriNoApiController
    {
        private readonly IImageCaptureApi imageCaptureApi;
        private readonly IUserContext userContext;

        public ImageCaptureController(
            IImageCaptureApi imageCaptureApi,
            IUserContext userContext)
        {
            this.imageCaptureApi = imageCaptureApi;
            this.userContext = userContext;
        }

        [HttpGet]
        [Route("list")]
        public async Task<ImageCaptureInfoListDto> GetImageCaptureInfoList()
        {
            return await this.imageCaptureApi.GetImageCaptureInfoList();
        }

        [HttpGet]
        [Route("{imageCaptureId}")]
        public async Task<ImageCaptureWebDto> GetImageCapture(string imageCaptureId)
        {
            var imageCaptureDto = await this.imageCaptureApi.GetImageCapture(imageCaptureId);

            return AutoMapper.Mapper.Map<ImageCaptureWebDto>(imageCaptureDto);
        }

        [HttpGet]
        [Route("{imageCaptureId}/file")]
        public async Task<HttpResponseMessage> GetImageCaptureFile(string imageCaptureId, string token)
        {
            // The token passed in the query string is written to the user context before the
            // client call, so it is in place when the file request is made.
            userContext.Token = token;

            return await this.imageCaptureApi.GetImageCaptureFile(imageCaptureId);
        }

        [HttpPut]
        [Route("")]
        [CheckModelForNull]
        [Audit]
        public async Task UpdateImageCapture(ImageCaptureWebDto dto)
        {
            var originalImageCaptureDto = await imageCaptureApi.GetImageCapture(dto.Id);

            // The stored capture is passed to the mapping under the "org" key, so the mapping can
            // read it while building the client DTO from the incoming web DTO.
            var imageCaptureDto = AutoMapper.Mapper.Map<ImageCaptureDto>(dto, o => o.Items["org"] = originalImageCaptureDto);

            await imageCaptureApi.UpdateImageCapture(imageCaptureDto);
        }
    }
}
