/*
 * Tests the indicator repositories, which all run over one context type. Each test writes in one
 * request scope and asserts in a fresh one. The cases are the online state from heartbeat age,
 * serial number and calibration data in indicator info, library versions counted by indicator,
 * settings with their users and templates, and command status queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using DorriNo.Common.Db;
using RalvoRix.Db;
using RalvoRix.Db.Data;
using RalvoRix.Db.Repositories;
using Xunit;

namespace Data.Tests
{
    [Collection("Database")]
    public class RalvoRixRepositoryTests
    {
        private static ILifetimeScope Request() => ServiceRequest.Begin<NorviViaDbContext>("RalvoRix.Db");

        [Fact]
        public void IndicatorInfoTellsOnlineByHeartbeatAgeAndLibrariesCountTheirIndicators()
        {
            using (var request = Request())
            {
                // Heartbeats and indicators through two repositories of one context, saved once by the unit of work.
                var heartbeats = request.Repository<IHeartbeatRepository>();
                var indicators = request.Repository<IIndicatorRepository>();
                // With the threshold of 300 seconds passed below, a heartbeat 10 seconds old
                // counts as online and one 3600 seconds old does not.
                heartbeats.Add(new Heartbeat { IndicatorId = "on", ServerTimestamp = DateTime.UtcNow.AddSeconds(-10), Timestamp = DateTime.UtcNow }, "admin", false);
                heartbeats.Add(new Heartbeat { IndicatorId = "off", ServerTimestamp = DateTime.UtcNow.AddHours(-1), Timestamp = DateTime.UtcNow }, "admin", false);
                indicators.Add(new Indicator { IndicatorId = "on", SerialNumber = "S1", OemSerialNumber = "OEM1" }, "admin", false);
                indicators.Add(new Indicator { IndicatorId = "off", SerialNumber = "S2" }, "admin", false);
                // Nothing has been saved yet, so the read-only repository is expected to return no
                // info.
                Assert.Empty(request.Repository<IIndicatorRepository>(AccessMode.ReadOnly).GetInfo(new[] { "on", "off" }, 300));
                // This save commits the heartbeats and indicators added through both repositories.
                request.Resolve<IUnitOfWork<NorviViaDbContext>>().SaveChanges();
                request.Repository<IDeviceInfoRepository>().Add(new DeviceInfo { IndicatorId = "on", calibrationDate = new DateTimeOffset(2020, 5, 1, 0, 0, 0, TimeSpan.Zero) });
                var libraries = request.Repository<IIndicatorLibraryRepository>();
                libraries.Add(new IndicatorLibrary { IndicatorId = "on", LibraryId = "L", LibraryVersion = 3 }, "admin", false);
                libraries.Add(new IndicatorLibrary { IndicatorId = "on", LibraryId = "L", LibraryVersion = 2 }, "admin", false);
                // Version 3 is held by two indicators and version 2 by one, which gives the counts
                // {2: 1, 3: 2} asserted below.
                libraries.Add(new IndicatorLibrary { IndicatorId = "off", LibraryId = "L", LibraryVersion = 3 }, "admin", false);
                request.Resolve<IUnitOfWork<NorviViaDbContext>>().SaveChanges();
            }
            using (var request = Request())
            {
                var info = request.Repository<IIndicatorRepository>(AccessMode.ReadOnly).GetInfo(new[] { "on", "off" }, 300).ToDictionary(i => i.IndicatorId);
                Assert.True(info["on"].IsOnline);
                Assert.False(info["off"].IsOnline);
                // "on" has an OEM serial number, which is reported instead of S1; "off" has none
                // and falls back to S2.
                Assert.Equal("OEM1", info["on"].SerialNumber);
                Assert.Equal("S2", info["off"].SerialNumber);
                Assert.Equal(2020, info["on"].CalibrationDate.Value.Year);
                Assert.Null(info["off"].CalibrationDate);
                var counts = request.Repository<IIndicatorLibraryRepository>(AccessMode.ReadOnly).GetWithIndicatorCount("on").ToDictionary(l => l.LibraryVersion, l => l.IndicatorCount);
                Assert.Equal(new Dictionary<int, int> { [2] = 1, [3] = 2 }, counts);
            }
        }

        [Fact]
        public void LatestSettingsComeWithTheirUsersAndNoneGiveNoVersion()
        {
            // No SaveChanges is called in this scope, yet the next scope expects the rows, so
            // these single-argument Add calls persist on their own.
            using (var request = Request())
            {
                var settings = request.Repository<ISettingsRepository>();
                // With no rows, the latest version is null rather than 0.
                Assert.Null(settings.GetLatestVersion("settings"));
                Assert.Null(settings.GetLatestSettings("settings"));
                settings.Add(new Settings { IndicatorId = "settings", Version = 1 });
                var user = new IndicatorUser { user_id = "u1" };
                // Privileges and user info both point back at the same user object.
                user.privileges = new IndicatorUserPrivileges { IndicatorUser = user, scan_settings = true };
                user.user_info = new IndicatorUserInfo { IndicatorUser = user, given_name = "Ann" };
                settings.Add(new Settings { IndicatorId = "settings", Version = 2, users = new List<IndicatorUser> { user } });
                // A template row has a name but no indicator id.
                settings.Add(new Settings { TemplateName = "T", Version = 1 });
            }
            using (var request = Request())
            {
                var settings = request.Repository<ISettingsRepository>(AccessMode.ReadOnly);
                Assert.Equal(2, settings.GetLatestVersion("settings"));
                var latest = settings.GetLatestSettings("settings");
                Assert.Equal(2, latest.Version);
                Assert.True(latest.users.Single().privileges.scan_settings);
                Assert.Equal("Ann", latest.users.Single().user_info.given_name);
                Assert.Null(settings.GetTemplate("T").IndicatorId);
                Assert.Null(settings.GetTemplate("none"));
            }
        }

        [Fact]
        public void CommandsTellNewFromPendingOrProcessing()
        {
            using (var request = Request())
            {
                var commands = request.Repository<IIndicatorCommandRepository>();
                commands.Add(new IndicatorCommand { Id = "c1", IndicatorId = "cmdA", Status = IndicatorCommandStatus.New, IdList = new PersistableStringCollection() });
                commands.Add(new IndicatorCommand { Id = "c2", IndicatorId = "cmdB", Status = IndicatorCommandStatus.Processing, IdList = new PersistableStringCollection(new[] { "m1", "m2" }) });
                // cmdB has one Processing and one Done command, so asking for it without a status
                // returns 2.
                commands.Add(new IndicatorCommand { Id = "c3", IndicatorId = "cmdB", Status = IndicatorCommandStatus.Done, IdList = new PersistableStringCollection() });
            }
            using (var request = Request())
            {
                var commands = request.Repository<IIndicatorCommandRepository>(AccessMode.ReadOnly);
                Assert.True(commands.AnyNew("cmdA"));
                Assert.False(commands.AnyProcessing("cmdA"));
                Assert.False(commands.AnyNew("cmdB"));
                Assert.True(commands.AnyProcessing("cmdB"));
                Assert.Equal(new[] { "m1", "m2" }, commands.GetCommands("cmdB", IndicatorCommandStatus.Processing).Single().IdList);
                Assert.Equal(2, commands.GetCommands("cmdB").Count());
            }
        }
    }
}
