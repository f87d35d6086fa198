/*
 * Holds the fixed firmware catalogue of the standalone app: a minimum 5.1.1 entry and a 5.4.0
 * upgrade that depends on 5.1.1. It also holds the version arithmetic the firmware services use to
 * compare against that catalogue. AsNumber packs each version into one integer, so comparisons are
 * plain integer comparisons. The upgrade file path is resolved against the current directory, and
 * the file's MD5 hash must match a stored value before the path is handed out.
 */
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using RalvoRix.Db.Data;
using RalvoRix.Dto;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace DorriNo.StandaloneApp.Backend.Services.Firmwares
{
    internal static class FirmwareFileHelper
    {
        private static readonly FirmwareDto _minimumVersion = new FirmwareDto{ CreatedDate = System.DateTime.UtcNow, DependantVersion = "5.1.1", Version = "5.1.1", Id=-1, Notes = null };
        private static readonly FirmwareDto _latestVersion = new FirmwareDto { CreatedDate = System.DateTime.UtcNow, DependantVersion = "5.1.1", Id=1234, Notes = null, Version = "5.4.0" };

        internal static IFileSystem _fileSystem = new FileSystem();
        private const string md5sum = "16dc7c75b3f3f72441bb90bb2e8fde9d";

        /// <summary>
        /// Returns a new array on each read, holding the shared DTO instance.
        /// </summary>
        internal static IList<FirmwareDto> UpgradeVersion => new[]
        {
            _latestVersion
        };

        internal static IList<FirmwareDto> AllVersions => new[]
        {
            _minimumVersion,
            _latestVersion
        };

        /// <summary>
        /// True for versions at or above the upgrade's dependant version 5.1.1; for example,
        /// "5.0.9" gives false, and null packs to 0 and gives false.
        /// </summary>
        internal static bool ValidVersion(string version)
        {
            return AsNumber(version) >= AsNumber(_latestVersion.DependantVersion);
        }

        /// <summary>
        /// True only above 5.4.0, for example "5.4.1".
        /// </summary>
        internal static bool NewerThanLatest(string version)
        {
            return AsNumber(version)>AsNumber(_latestVersion.Version);
        }

        internal static string FirmwareUpgradeFilePath
        {
            get
            {
                var upgradePath = Path.Combine(_fileSystem.Directory.GetCurrentDirectory(), "Updates", "fw-upgrade.tar.gz.gpg");
                // Hashes the whole file on every read; a mismatch throws ArgumentException instead
                // of returning the path.
                if(CalculateMD5(upgradePath)!=md5sum)
                {
                    throw new System.ArgumentException("The file has been tampered with");
                }
                return upgradePath;
            }
        }

        /// <summary>
        /// Copies each DTO field by field into a new database entity.
        /// </summary>
        internal static IList<Firmware> ToFirmware(this IEnumerable<FirmwareDto> data)
        {
            return data.Select(f => new Firmware
            {
                CreatedDate = f.CreatedDate,
                DependantVersion = f.DependantVersion,
                Version = f.Version,
                Id = f.Id,
                Notes = f.Notes
            }).ToList();
        }

        private const string REGEX_NUMBER_MATCHING = @"[0-9]+";
        /// <summary>
        /// Packs the first three digit runs as major &lt;&lt; 20 | minor &lt;&lt; 10 | patch, so
        /// "5.4.0" gives 5246976 and "5.1.1" gives 5243905. Other characters only separate the
        /// runs, any further runs are ignored, and null or digit-free text gives 0. The ordering
        /// holds only while minor and patch stay below 1024, and a digit run too long for an int
        /// makes int.Parse throw.
        /// </summary>
        internal static int AsNumber(this string version)
        {
            var retVal = 0;
            MatchCollection m = Regex.Matches(version ?? "", REGEX_NUMBER_MATCHING);
            
            if(m.Count>0)
            {
                retVal |= int.Parse(m[0].Value) << 20;
            }
            if(m.Count>1)
            {
                retVal |= int.Parse(m[1].Value) << 10;
            }
            if(m.Count>2)
            {
                retVal |= int.Parse(m[2].Value);
            }

            return retVal;
        }

        private static string CalculateMD5(string filename)
        {
            using (var stream = _fileSystem.File.OpenRead(filename))
            {
                using (var srv = MD5.Create())
                {
                    var hash = srv.ComputeHash(stream);
                    // Produces lowercase hex without separators, which is the format of the stored
                    // hash.
                    return System.BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                }
            }
        }
    }
}
