/*
 * Stores image captures: metadata records are added, updated and read, while image bytes are
 * written and read asynchronously by capture id; every write takes the acting user's name.
 */
using MeasurementService.Db.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MeasurementService.Services
{
    public interface IImageCaptureService
    {
        void AddImageCapture(ImageCapture imageCapture, string userName);

        Task AddImageCaptureFile(ImageCapture imageCapture, byte[] imageData, string userName);

        void UpdateImageCapture(ImageCapture imageCapture, string userName);

        IEnumerable<ImageCapture> GetImageCaptures();

        ImageCapture GetImageCapture(string imageCaptureId);

        Task<byte[]> GetImageCaptureFile(string imageCaptureId);
    }
}
