/*
 * Declares a RestEase client for image captures. Capture metadata is posted or put as a DTO, and
 * the image bytes travel separately to a file endpoint under the capture's id.
 */
using MeasurementService.Dto;
using RestEase;
using System.Net.Http;
using System.Threading.Tasks;

namespace MeasurementService.Client
{
    public interface IImageCaptureApi
    {
        [Post("/api/imageCapture")]
        Task AddImageCapture([Body] ImageCaptureDto imageCaptureDto);

        [Post("/api/imageCapture/{imageCaptureId}/file")]
        Task AddImageCaptureFile([Path] string imageCaptureId, [Body] byte[] imageData);

        [Put("/api/imageCapture")]
        Task UpdateImageCapture([Body] ImageCaptureDto imageCaptureDto);

        [Get("/api/imageCapture/list")]
        Task<ImageCaptureInfoListDto> GetImageCaptureInfoList();

        [Get("/api/imageCapture/{imageCaptureId}")]
        Task<ImageCaptureDto> GetImageCapture([Path] string imageCaptureId);

        /// <summary>
        /// Returns the raw response instead of a deserialized DTO, so the caller reads the image
        /// content from it and disposes it.
        /// </summary>
        [Get("/api/imageCapture/{imageCaptureId}/file")]
        Task<HttpResponseMessage> GetImageCaptureFile([Path] string imageCaptureId);
    }
}
