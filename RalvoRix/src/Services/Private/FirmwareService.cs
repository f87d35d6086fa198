/*
 * Keeps a catalogue of firmware releases in a repository and stores their images in a blob store
 * under a fixed prefix. Each version string is turned by GetOrder into an integer order, and all
 * comparisons, lookups and sorting use that order instead of the string. A release may name a
 * dependant version that has to be installed first, and GetRequiredUpdates follows those links
 * back from a target version to build the install sequence. Adds and deletes are recorded on the
 * request's audit entry when one exists.
 */
namespace RalvoRix.Services.Private
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Core;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using AuditLogService.Db.Data;
    using AuditLogService.Dto;
    using AuditLogService.Extensions;
    using DorriNo.Common;
    using DorriNo.Common.Audit;
    using DorriNo.Common.Autofac;
    using DorriNo.Common.Db;
    using BlobRepositoryService.Client;
    using RalvoRix.Db;
    using RalvoRix.Db.Data;
    using RalvoRix.Db.Repositories;

    /// <summary>
    /// Service for tracking firmware to be installed on devices.
    /// </summary>
    [InstancePerRequest]
    internal class FirmwareService : IFirmwareService
    {
        /// <summary>
        /// Prefix for firmware blob keys; an image is stored at this prefix plus the firmware's
        /// file name.
        /// </summary>
        private const string Path = "firmware/";
        private readonly Func<AccessMode, IFirmwareRepository> firmwareRepositoryProvider;
        private readonly IBlobRepositoryClient blobRepositoryClient;
        private readonly IAuditContext auditContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareService"/> class.
        /// </summary>
        /// <param name="firmwareRepositoryProvider">The firmware repository provider.</param>
        /// <param name="blobRepositoryClient">The blob repository client.</param>
        /// <param name="auditContext">Audit context</param>
        public FirmwareService(Func<AccessMode, IFirmwareRepository> firmwareRepositoryProvider, IBlobRepositoryClient blobRepositoryClient, IAuditContext auditContext)
        {
            this.firmwareRepositoryProvider = firmwareRepositoryProvider;
            this.blobRepositoryClient = blobRepositoryClient;
            this.auditContext = auditContext;
        }

        /// <inheritdoc />
        public Firmware GetFirmwareById(int id)
        {
            return this.firmwareRepositoryProvider(AccessMode.Read).GetById(id);
        }

        /// <inheritdoc />
        public Firmware GetFirmwareByVersion(string version)
        {
            // Lookup by version goes through the integer order, so strings that parse to the same
            // numbers, such as "v1.2.3" and "1.2.3", find the same firmware.
            int order = GetOrder(version);
            return GetFirmwareByOrder(order);
        }

        private Firmware GetFirmwareByOrder(int order)
        {
            // Returns the first match or null; the order is not treated as unique here.
            return this.firmwareRepositoryProvider(AccessMode.Read).Query(f => f.Order == order).FirstOrDefault();
        }

        private void AuditFirmware(Firmware firmware)
        {
            if (auditContext.Entry != null)
            {
                EntryDto entryDto = auditContext.Entry;
                entryDto.AddEntity(Entity.Types.FirmwareId, firmware.Id.ToString(), obj:firmware);
                entryDto.AddEntity(Entity.Types.FirmwareVersion, firmware.Version, obj: firmware);
                entryDto.AddEntity(Entity.Types.FilePath, firmware.FileName);
            }
        }
    
        /// <inheritdoc />
        public async Task AddFirmware(Firmware firmware, byte[] file, string user)
        {
            // The creation stamps and orders are set here, before the row is stored, so callers do
            // not supply them.
            firmware.CreatedBy = user;
            firmware.CreatedDate = DateTime.UtcNow;
            firmware.Order = GetOrder(firmware.Version);
            if (!string.IsNullOrWhiteSpace(firmware.DependantVersion))
            {
                // The dependant order is stored only when a dependant version is given, so a blank
                // value leaves it unset.
                firmware.DependantOrder = GetOrder(firmware.DependantVersion);
            }

            this.firmwareRepositoryProvider(AccessMode.ReadWrite).Add(firmware);
            AuditFirmware(firmware);
            // A null or empty image skips the upload, so only the metadata row is stored.
            if ((file ?? new byte[0]).Length != 0)
            {
                await this.blobRepositoryClient.PutBlob(file, Repository.Default, Path + firmware.FileName);
            }
        }

        /// <inheritdoc />
        public void DeleteFirmware(string version)
        {
            var firmware = GetFirmwareByVersion(version);
            if (firmware != null)
            {
                this.firmwareRepositoryProvider(AccessMode.ReadWrite).Delete(firmware.Id);
                AuditFirmware(firmware);
                this.blobRepositoryClient.DeleteBlob(Repository.Default, Path + firmware.FileName);
            }
        }

        /// <inheritdoc />
        public IList<Firmware> GetAvailableFirmware(string minVersion = null)
        {
            IEnumerable<Firmware> firm = null;
            // With no minimum every firmware is returned; otherwise only releases whose order is
            // strictly above the minimum's order.
            if (minVersion == null)
            {
                firm = this.firmwareRepositoryProvider(AccessMode.Read).GetAll();
            }
            else
            {
                int minOrder = GetOrder(minVersion);
                firm = firmwareRepositoryProvider(AccessMode.Read).Query(f => f.Order > minOrder);
            }

            // Newest first, by integer order rather than by string.
            return firm.OrderByDescending(f => f.Order).ToList();
        }

        /// <inheritdoc />
        public IList<Firmware> GetRequiredUpdates(string currentVersion, string targetVersion)
        {
            List<Firmware> result = new List<Firmware>();
            int current = GetOrder(currentVersion);
            int target = GetOrder(targetVersion);

            // Traverse the update path backwards (from target to current version) in case we ever need to backtrack
            Firmware updateStep = GetFirmwareByOrder(target);
            if (updateStep == null)
            {
                // No firmware is stored for the target version, so no update leads to it.
                return result;
            }
            do
            {
                result.Add(updateStep);

                // A dependant at or below the current order is already installed, which ends the
                // chain. A dependant order with no stored firmware makes the lookup return null,
                // which also ends it.
                if (updateStep.DependantOrder != null && updateStep.DependantOrder > current)
                {
                    updateStep = GetFirmwareByOrder(updateStep.DependantOrder.Value);
                }
                else
                {
                    updateStep = null;
                }
            }
            while (updateStep != null);

            // Reverse to have order from first-to-last
            result.Reverse();
            return result;
        }

        /// <inheritdoc />
        public byte[] GetFirmwareFile(string version)
        {
            Firmware firmware = GetFirmwareByVersion(version);
            // Returns null when the version is unknown, and otherwise blocks until the blob read
            // completes.
            return firmware == null ? null : blobRepositoryClient.GetBlob(Repository.Default, Path + firmware.FileName).Result;
        }

        /// <summary>
        /// Converts string version into integer order by comparing numerical values separated by decimal points in ascending order.
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static int GetOrder(string version)
        {
            // Packs the first three numeric runs into one integer: the first shifted left 20 bits,
            // the second 10 bits, the third unshifted. Example: "2.3.5" gives 2097152 + 3072 + 5 =
            // 2100229. Orders sort like versions only while the second and third numbers stay
            // below 1024. Missing parts count as 0, any fourth number is ignored, and a string
            // with no digits gives 0.
            int order = 0;
            var matches = Regex.Matches(version, "[0-9]+");

            if (matches.Count > 0)
                order |= int.Parse(matches[0].Value) << 20;

            if (matches.Count > 1)
                order |= int.Parse(matches[1].Value) << 10;

            if (matches.Count > 2)
                order |= int.Parse(matches[2].Value);

            return order;
        }
    }
}
