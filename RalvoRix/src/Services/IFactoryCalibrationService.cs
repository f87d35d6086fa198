/*
 * Contract for an indicator's factory calibration records: fetch the latest, check for or add one
 * at a given time, and asynchronously read or store its data as a string.
 */
using System;
using System.Threading.Tasks;
using RalvoRix.Db.Data;

namespace RalvoRix.Services
{
    public interface IFactoryCalibrationService
    {
        FactoryCalibration GetLatest(string indicatorId);

        Task<string> GetCalibrationData(FactoryCalibration calibration);

        bool HasCalibrationFile(string indicatorId, DateTime time);

        FactoryCalibration Add(string indicatorId, DateTime time);

        Task StoreCalibrationData(FactoryCalibration calibration, string data);
    }
}
