/*
 * Handles the gateway's two operations for each request: storing an uploaded image capture through
 * the measurement service client and logging a user in through the authorization service client.
 * An image capture is mapped to the service's DTO and given a new id and storage path. The capture
 * is then created, and its file is uploaded under that id.
 */
using System;
using AuthorizationService.Client;
using AutoMapper;
using DorriNo.Common.Autofac;
using log4net;
using MeasurementService.Client;
using System.Linq;
using System.Threading.Tasks;
using MeasurementService.Dto;
using ThreatSpectGateway.Dto;
using AuthorizationService.Dto;

namespace ThreatSpectGateway.Services
{
    [InstancePerRequest]
    internal class ThreatSpectV1Service : IThreatSpectV1Service
    {
        private readonly IImageCaptureApi imageCaptureApi;
        private readonly IAuthenticationApi authenticationApi;
        private readonly ILog log;

        public ThreatSpectV1Service(IImageCaptureApi imageCaptureApi, IAuthenticationApi authenticationApi, ILog log)
        {
            this.imageCaptureApi = imageCaptureApi;
            this.authenticationApi = authenticationApi;
            this.log = log;
        }

        public async Task<AddImageCaptureResponseV1Dto> AddImageCapture(ImageCaptureV1Dto imageCaptureV1Dto)
        {
            // All three checks run before logging, because the log line reads the lengths of both
            // arrays.
            if (imageCaptureV1Dto == null)
            {
                throw new ArgumentNullException(nameof(imageCaptureV1Dto));
            }

            if (imageCaptureV1Dto.ImageData == null)
            {
                throw new ArgumentNullException(nameof(imageCaptureV1Dto.ImageData));
            }

            if (imageCaptureV1Dto.ExportMetaDataItems == null)
            {
                throw new ArgumentNullException(nameof(imageCaptureV1Dto.ExportMetaDataItems));
            }

            log.Info($"Adding image capture. Number of meta data items: {imageCaptureV1Dto.ExportMetaDataItems.Length}. Image length: {imageCaptureV1Dto.ImageData.Length} Comments: {imageCaptureV1Dto.UserComments}");
   
            // Mapping uses the profile configured by MapperConfig. Id and Path are set afterwards,
            // so whatever the mapping put there is replaced.
            ImageCaptureDto imageCaptureDto = Mapper.Map<ImageCaptureDto>(imageCaptureV1Dto);
            // "N" formats the GUID as 32 hex digits without hyphens, and the path reuses it as
            // imageCapture/<id>.
            imageCaptureDto.Id = $"{Guid.NewGuid():N}";
            imageCaptureDto.Path = $"imageCapture/{imageCaptureDto.Id}";

            // First add capture WITHOUT the file. 
            await imageCaptureApi.AddImageCapture(imageCaptureDto);

            // Second Add image capture file.
            await imageCaptureApi.AddImageCaptureFile(imageCaptureDto.Id, imageCaptureV1Dto.ImageData);

            return new AddImageCaptureResponseV1Dto();
        }

        public async Task<AuthenticationV1Dto> Authenticate(CredentialsDto credentials)
        {
            log.Info($"Authenticated user {credentials.User}.");

            var authentication = await authenticationApi.Authenticate(credentials.User,credentials.Password);

            // The first tenant in the returned list becomes active for the token; First throws if
            // the list is empty.
            await authenticationApi.SetActiveTenant(authentication.Token,authentication.Tenants.First());

            return new AuthenticationV1Dto {Token = authentication.Token};
        }

        public string Version()
        {
            // Fixed API version string, independent of any setting.
            return "1.0";
        }
    }
}
