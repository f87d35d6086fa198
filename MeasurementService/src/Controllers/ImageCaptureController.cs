/*
 * Exposes tenant-scoped HTTP endpoints for image capture records and their image files, and passes
 * each call through to the image capture service. The write endpoints map incoming DTOs to
 * ImageCapture entities with AutoMapper, let the service stage the changes, and commit them
 * through the shared tenant unit of work. Some writes then publish a tenant event. Reads map
 * entities back to DTOs, and a missing item becomes a 404 response. The actions run synchronously
 * and return completed tasks, except the two file endpoints, which await the service.
 */
using AutoMapper;
using DorriNo.Common.Db;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Authorization;
using EventService.Client;
using MeasurementService.Client;
using MeasurementService.Db.Data;
using MeasurementService.Dto;
using MeasurementService.Services;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace MeasurementService.Controllers
{
    [AuthorizationTenantRequired]
    [RoutePrefix("api/imageCapture")]
    public class ImageCaptureController : DorriNoApiController, IImageCaptureApi
    {
        private readonly log4net.ILog log;
        private readonly IImageCaptureService imageCaptureService;
        private readonly BlobRepositoryService.Client.IBlobRepositoryClient blobRepositoryClient;
        /// <summary>
        /// Changes staged by the service reach the database only when an action calls SaveChanges
        /// on this unit of work. The add and update actions do this after the service call.
        /// </summary>
        private readonly TenantUnitOfWork<MeasurementService.Db.Data.MeasurementDbContext> unitOfWork;
        private readonly IEventClient eventClient;

        public ImageCaptureController(log4net.ILog log
            , IImageCaptureService imageCaptureService
            , BlobRepositoryService.Client.IBlobRepositoryClient blobRepositoryClient
            , TenantUnitOfWork<MeasurementService.Db.Data.MeasurementDbContext> unitOfWork
            , IEventClient eventClient)
        {
            this.log = log;
            this.imageCaptureService = imageCaptureService;
            this.blobRepositoryClient = blobRepositoryClient;
            this.unitOfWork = unitOfWork;
            this.eventClient = eventClient;
        }

        [HttpPost]
        [Route("")]
        public Task AddImageCapture(ImageCaptureDto imageCaptureDto)
        {
            log.Info($"POST AddImageCapture");

            try
            {
                // If the service throws ItemNotFoundException before SaveChanges runs, nothing is
                // committed. The catch below turns that exception into a not-found response.
                var imageCapture = Mapper.Map<ImageCapture>(imageCaptureDto);
                imageCaptureService.AddImageCapture(imageCapture, GetUserName());
                unitOfWork.SaveChanges();
            }
            catch (ItemNotFoundException e)
            {
                throw NotFoundException(e.Message);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The image bytes come from the request body and are stored against an existing capture
        /// looked up by its id.
        /// </summary>
        [HttpPost]
        [Route("{imageCaptureId}/file")]
        public async Task AddImageCaptureFile(string imageCaptureId, byte[] imageData)
        {
            log.Info($"POST AddImageCaptureFile with image cature id {imageCaptureId}");
            var userName = GetUserName();
            var imageCapture = imageCaptureService.GetImageCapture(imageCaptureId);
            // This action does not call SaveChanges on the unit of work, so storing the file is
            // left entirely to the service call.
            await imageCaptureService.AddImageCaptureFile(imageCapture, imageData, userName);
            // The Added event goes out here, after the file is stored, and not when the record
            // itself is created in AddImageCapture.
            eventClient.TenantEvent(EventType.Added, imageCapture.Id, "ImageCapture", userName);
        }

        [HttpPut]
        [Route("")]
        public Task UpdateImageCapture(ImageCaptureDto imageCaptureDto)
        {
            log.Info($"PUT UpdateImageCapture");

            try
            {
                var userName = GetUserName();
                var imageCapture = Mapper.Map<ImageCapture>(imageCaptureDto);
                imageCaptureService.UpdateImageCapture(imageCapture, GetUserName());
                // Committing comes before the event, so an exception from SaveChanges means no
                // Updated event is sent.
                unitOfWork.SaveChanges();
                eventClient.TenantEvent(EventType.Updated, imageCapture.Id, "ImageCapture", userName);
            }
            catch (ItemNotFoundException e)
            {
                throw NotFoundException(e.Message);
            }
            return Task.CompletedTask;
        }

        [HttpGet]
        [Route("list")]
        public Task<ImageCaptureInfoListDto> GetImageCaptureInfoList()
        {
            // ToList builds the list now, while the service data is still in scope, and not later
            // when the response is serialized.
            var imageCaptures = 
                Mapper.Map<System.Collections.Generic.IEnumerable<ImageCaptureInfoDto>>(imageCaptureService.GetImageCaptures()).ToList();

            return Task.FromResult(new ImageCaptureInfoListDto
            {
                ImageCaptures = imageCaptures
            });
        }

        [HttpGet]
        [Route("{imageCaptureId}")]
        public Task<ImageCaptureDto> GetImageCapture(string imageCaptureId)
        {
            var imageCapture = imageCaptureService.GetImageCapture(imageCaptureId);

            // A null result from the service means no capture has this id, and the caller gets a
            // 404.
            if(imageCapture == null)
            {
                throw NotFoundException("Item not found.");
            }

            return Task.FromResult(Mapper.Map<ImageCaptureDto>(imageCapture));
        }

        [HttpGet]
        [Route("{imageCaptureId}/file")]
        public async Task<System.Net.Http.HttpResponseMessage> GetImageCaptureFile(string imageCaptureId)
        {
            var imageData = await imageCaptureService.GetImageCaptureFile(imageCaptureId);

            // The bytes are returned as they are in the response body. This method sets no content
            // type header.
            if (imageData != null)
            {
                var message = Request.CreateResponse(System.Net.HttpStatusCode.OK);
                message.Content = new System.Net.Http.ByteArrayContent(imageData);
                return message;
            }

            // A null from the service gives an empty 404 response, not an exception.
            return Request.CreateResponse(System.Net.HttpStatusCode.NotFound);
        }
    }
}
