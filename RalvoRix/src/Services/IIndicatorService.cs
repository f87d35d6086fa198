/*
 * Contract for creating, fetching, updating and checking indicators by id.
 * IndicatorRequiredAttribute calls IndicatorExists before the guarded actions run.
 */
using System.Collections.Generic;
using DorriNo.Common.Db;
using RalvoRix.Db.Data;
using RalvoRix.Db.Models;

namespace RalvoRix.Services
{
    public interface IIndicatorService
    {
        void CreateIndicator(Indicator indicator, string userName);
        /// <summary>
        /// Takes several ids at once, plus an online timespan in seconds and an access mode.
        /// </summary>
        IEnumerable<IndicatorInfo> GetIndicators(string[] indicatorIds, int onlineTimespanSeconds, AccessMode accessMode);
        Indicator GetIndicator(string id, AccessMode accessMode);
        void UpdateIndicator(Indicator indicatorToUpdate, string userName);
        bool IndicatorExists(string id);
    }
}
