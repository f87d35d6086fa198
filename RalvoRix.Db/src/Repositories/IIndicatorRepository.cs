/*
 * Adds one query that returns info models for an array of indicator ids, taking an integer count
 * of seconds named onlineTimespanSeconds.
 */
using System.Collections.Generic;
using System.Data.Entity;
using DorriNo.Common;
using DorriNo.Common.Db;
using RalvoRix.Db.Data;
using RalvoRix.Db.Models;

namespace RalvoRix.Db.Repositories
{
    public interface IIndicatorRepository : IRepository<NorviViaDbContext, Indicator>
    {
        IEnumerable<IndicatorInfo> GetInfo(string[] indicatorIds, int onlineTimespanSeconds);
    }
}
