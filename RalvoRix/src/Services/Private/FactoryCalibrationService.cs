/*
 * Records factory calibrations as database rows, keyed by indicator id and creation time in ticks,
 * and keeps each calibration's text as a compressed blob. Add creates the row.
 * StoreCalibrationData and GetCalibrationData then find the blob by a path built from that row's
 * IndicatorId and Created, so both fields must be set before either call. Reads get a read-only
 * repository and Add gets a read-write one.
 */
using BlobRepositoryService.Client;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using RalvoRix.Db.Data;
using RalvoRix.Db.Repositories;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RalvoRix.Services.Private
{
	[InstancePerRequest]
	internal class FactoryCalibrationService : IFactoryCalibrationService
	{
		/// <summary>
		/// The same flag is passed on write and on read, so data stored compressed is also read
		/// back decompressed.
		/// </summary>
		private const bool Compress = true;
		private const string Path = "factorycalibration";
		private const Repository DatabaseRepository = Repository.Default;

		private readonly IBlobRepositoryClient _blobRepositoryClient;
		private readonly Func<AccessMode, IFactoryCalibrationRepository> _factoryCalibrationRepositoryProvider;

		public FactoryCalibrationService(IBlobRepositoryClient blobRepositoryClient, Func<AccessMode, IFactoryCalibrationRepository> factoryCalibrationRepositoryProvider)
		{
			_blobRepositoryClient = blobRepositoryClient;
			_factoryCalibrationRepositoryProvider = factoryCalibrationRepositoryProvider;
		}

		FactoryCalibration IFactoryCalibrationService.GetLatest(string indicatorId)
		{
			// The row with the highest Id counts as the latest; when the indicator has no
			// calibration, the result is null.
			return _factoryCalibrationRepositoryProvider(AccessMode.ReadOnly).Query(fc => fc.IndicatorId == indicatorId).OrderByDescending(fc => fc.Id).FirstOrDefault();
		}

		bool IFactoryCalibrationService.HasCalibrationFile(string indicatorId, DateTime time)
		{
			// Time is compared as an exact tick count, so two times that differ by a single tick
			// do not match.
			return _factoryCalibrationRepositoryProvider(AccessMode.ReadOnly).Query(fc => fc.IndicatorId == indicatorId && fc.Created == time.Ticks).Any();
		}

		FactoryCalibration IFactoryCalibrationService.Add(string indicatorId, DateTime time)
		{
			var factoryCalibration = new FactoryCalibration { IndicatorId = indicatorId, Created = time.Ticks };
			return _factoryCalibrationRepositoryProvider(AccessMode.ReadWrite).Add(factoryCalibration,"");
		}

		async Task IFactoryCalibrationService.StoreCalibrationData(FactoryCalibration calibration, string data)
		{
			// Whitespace-only data is rejected the same way as a null calibration.
			if (calibration == null || string.IsNullOrWhiteSpace(data))
				throw new ArgumentException("Data missing or corrupt");

			await _blobRepositoryClient.PutBlob(data, DatabaseRepository, FilePath(calibration.IndicatorId, calibration.Created),
				Compress);
		}

		async Task<string> IFactoryCalibrationService.GetCalibrationData(FactoryCalibration calibration)
		{
			if (calibration == null)
				throw new ArgumentException("Factory calibration data missing or corrupt");

			return await _blobRepositoryClient.GetBlobAsString(DatabaseRepository, FilePath(calibration.IndicatorId, calibration.Created), Compress);
		}

		private static string FilePath(string indicatorId, long version)
		{
			// For example, indicator "A1" created at 638000000000000000 ticks gives
			// "factorycalibration/A1/638000000000000000".
			return $"{Path}/{indicatorId}/{version}";
		}
	}
}
