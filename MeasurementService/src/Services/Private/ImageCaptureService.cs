/*
 * Manages image capture records as versioned database rows plus their image bytes in blob storage.
 * Metadata goes through repositories obtained per call from a provider in read-write or read-only
 * mode, while files are written to and read from the default tenant's blob repository under each
 * capture's Path. An update adds the changed capture as a new active row with the next version and
 * then marks the previous row inactive, and reads see only active rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using BlobRepositoryService.Client;
using DorriNo.Common;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using KellermanSoftware.CompareNetObjects;
using log4net;
using MeasurementService.Db.Data;
using MeasurementService.Db.Repositories;

namespace MeasurementService.Services.Private
{
    /// <summary>
    /// The image capture service.
    /// </summary>
    [InstancePerRequest]
    class ImageCaptureService : IImageCaptureService
    {
        /// <summary>
        /// Provider to create <see cref="ImageCaptureRepository"/> instances.
        /// </summary>
        private readonly Func<AccessMode, IImageCaptureRepository> imageCaptureRepositoryProvider;

        /// <summary>
        /// Blob store client for image bytes, addressed by each capture's Path.
        /// </summary>
        private readonly IBlobRepositoryClient blobRepositoryClient;

        /// <summary>
        /// Logger.
        /// </summary>
        private readonly ILog log;

        /// <summary>
        /// Creates an instance of the <see cref="ImageCaptureService"/>.
        /// </summary>
        /// <param name="imageCaptureRepositoryProvider">Provider to create <see cref="ImageCaptureRepository"/> instances.</param>
        /// <param name="blobRepositoryClient">The blob repository client.</param>
        /// <param name="log">Logger.</param>
        public ImageCaptureService(Func<AccessMode, IImageCaptureRepository> imageCaptureRepositoryProvider, IBlobRepositoryClient blobRepositoryClient, ILog log)
        {
            this.imageCaptureRepositoryProvider = imageCaptureRepositoryProvider;
            this.blobRepositoryClient = blobRepositoryClient;
            this.log = log;
        }

        /// <inheritdoc />
        public void AddImageCapture(ImageCapture imageCapture, string userName)
        {
            log.Info($"Adding image capture {imageCapture.Id} by {userName}");
            // New captures always start as active version 1, replacing any state or version the
            // caller set.
            imageCapture.State = ImageCaptureState.Active;
            imageCapture.Version = 1;
            imageCaptureRepositoryProvider(AccessMode.ReadWrite).Add(imageCapture, userName);
        }

        /// <inheritdoc />
        public async Task AddImageCaptureFile(ImageCapture imageCapture, byte[] imageData, string userName)
        {
            log.Info($"Adding image capture file {imageCapture.Id} by {userName}");
            // Only the blob is stored, under the capture's Path in the tenant's repository; no
            // database record is written here.
            await this.blobRepositoryClient.PutBlob(imageData,Repository.DefaultTenant, imageCapture.Path);
        }

        /// <inheritdoc />
        public void UpdateImageCapture(ImageCapture imageCapture, string userName)
        {
            log.Info($"Update of image capture {imageCapture.Id} by {userName}");
            var imageCaptureRepository = imageCaptureRepositoryProvider(AccessMode.ReadWrite);
            // Only an active row counts as existing, so an id whose rows are all inactive is
            // treated as not found.
            var existingImageCapture = imageCaptureRepository.GetActive(imageCapture.Id);
            if (existingImageCapture == null)
            {
                throw new ItemNotFoundException($"The image capture {imageCapture.Id} could not be found.");
            }

            imageCapture.State = ImageCaptureState.Active;
            // The new row is the next version, e.g. an existing version 3 gives 4.
            imageCapture.Version = existingImageCapture.Version + 1;
            // Compares member by member while ignoring runtime types, members marked Key or
            // IgnoreCompare, and the created/updated audit fields; if everything else matches,
            // nothing is written and the old row stays active.
            if (new CompareLogic(new ComparisonConfig() { IgnoreObjectTypes = true, AttributesToIgnore = { typeof(KeyAttribute), typeof(IgnoreCompareAttribute) }, MembersToIgnore = { nameof(BaseModel.CreatedDate),nameof(BaseModel.CreatedBy), nameof(BaseModel.UpdatedDate), nameof(BaseModel.UpdatedBy)} })
                .Compare(existingImageCapture, imageCapture).AreEqual)
            {
                log.Debug("Data is unchanged.");
                return;
            }

            // The new version is added first, then the fetched old row is updated with only its
            // state changed to inactive.
            imageCaptureRepository.Add(imageCapture, userName);

            existingImageCapture.State = ImageCaptureState.Inactive;
            imageCaptureRepository.Update(existingImageCapture, userName);
        }

        /// <inheritdoc />
        public IEnumerable<ImageCapture> GetImageCaptures()
        {
            // ToList runs the query at once, so callers get a materialised list rather than a
            // deferred query.
            return imageCaptureRepositoryProvider(AccessMode.ReadOnly).GetActive().ToList();
        }

        /// <inheritdoc />
        public ImageCapture GetImageCapture(string imageCaptureId)
        {
            // Yields null when no active capture has this id, which UpdateImageCapture and
            // GetImageCaptureFile both check for.
            return imageCaptureRepositoryProvider(AccessMode.ReadOnly).GetActive(imageCaptureId);
        }

        /// <inheritdoc />
        public async Task<byte[]> GetImageCaptureFile(string imageCaptureId)
        {
            var imageCapture = this.GetImageCapture(imageCaptureId);
            // A missing or inactive capture returns null without contacting blob storage;
            // otherwise the bytes are read from the capture's Path.
            return imageCapture == null ? null : await blobRepositoryClient.GetBlob(Repository.DefaultTenant, imageCapture.Path);
        }
    }
}
