using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Transactions;
using Npgsql;
using Xunit;

namespace EntityFramework.Tests
{
    // A fresh database per run, its tables made from the provider's generated DDL, dropped at the end.
    public sealed class LabDatabase : IDisposable
    {
        public static readonly string Server = Environment.GetEnvironmentVariable("DORRINO_POSTGRES") ?? "Host=localhost;Username=postgres;Password=postgres";
        readonly string _name = "ef_tests_" + Guid.NewGuid().ToString("N");
        public string ConnectionString { get; }
        public static readonly DateTime Now = DateTime.UtcNow.AddTicks(-(DateTime.UtcNow.Ticks % TimeSpan.TicksPerSecond));
        public static readonly DateTimeOffset Created = new DateTimeOffset(2021, 3, 4, 5, 6, 7, TimeSpan.FromHours(2));

        public LabDatabase()
        {
            Admin("CREATE DATABASE \"" + _name + "\"");
            ConnectionString = new NpgsqlConnectionStringBuilder(Server) { Database = _name }.ConnectionString;
            using (var db = new LabContext(ConnectionString))
            {
                db.Database.ExecuteSqlCommand(((IObjectContextAdapter)db).ObjectContext.CreateDatabaseScript());
                Tag x = new Tag { Id = "x", Name = "X" }, y = new Tag { Id = "y", Name = "Y" };
                Title en = new Title { Language = "en", Text = "Alpha" }, de = new Title { Language = "de", Text = "Alfa" };
                db.Tags.Add(new Tag { Id = "z", Name = "Z" });
                db.Libraries.Add(new Library { Id = "L1", Version = 1, State = LibState.Published, Data = { DefaultLanguage = "en" }, Created = Created, Titles = new[] { en, de } });
                db.Libraries.Add(new Library { Id = "L1", Version = 2, State = LibState.Draft, CheckedOutTo = "bob", Data = { DefaultLanguage = "de" }, Created = Created, Titles = new[] { en, de } });
                db.Libraries.Add(new Library { Id = "L2", Version = 1, State = LibState.Published | LibState.Discarded, Created = Created });
                db.Items.Add(new Item { Code = "Acid-1", LibraryId = "L1", LibraryVersion = 1, Price = 1.5m, Uid = Guid.NewGuid(), Blob = new byte[] { 1, 2, 0 }, IsLicensed = true, Seen = Now.AddSeconds(-10), Tags = new[] { x } });
                db.Items.Add(new Item { Code = "base-2", LibraryId = "L1", LibraryVersion = 2, Price = 2.25m, Seen = Now.AddHours(-1), Tags = new[] { x, y } });
                db.Items.Add(new Item { Code = "Acid-3", LibraryId = "L2", LibraryVersion = 1, Price = 10m, Seen = new DateTime(2020, 1, 1) });
                db.SaveChanges();
            }
        }

        public LabContext Open() => new LabContext(ConnectionString);

        void Admin(string sql)
        {
            using (var c = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(Server) { Database = "postgres" }.ConnectionString))
            using (var command = new NpgsqlCommand(sql, c))
            {
                c.Open();
                command.ExecuteNonQuery();
            }
        }

        public void Dispose() => Admin("DROP DATABASE IF EXISTS \"" + _name + "\" WITH (FORCE)");
    }

    public class PostgresProviderTests : IClassFixture<LabDatabase>
    {
        readonly LabDatabase _lab;

        public PostgresProviderTests(LabDatabase lab) { _lab = lab; }

        [Fact]
        public void Include_reads_references_collections_complex_types_and_column_types()
        {
            using (var db = _lab.Open())
            {
                var item = db.Items.Include(i => i.Library.Titles).Include(i => i.Tags).Single(i => i.Code == "Acid-1");
                Assert.Equal(new DateTimeOffset(LabDatabase.Created.UtcDateTime), item.Library.Created.ToUniversalTime());
                Assert.Equal("en", item.Library.Data.DefaultLanguage);
                Assert.Equal(new[] { "Alfa", "Alpha" }, item.Library.Titles.Select(t => t.Text).OrderBy(t => t));
                Assert.Equal("x", item.Tags.Single().Id);
                Assert.Equal(new byte[] { 1, 2, 0 }, item.Blob);
                Assert.Equal(1.5m, item.Price);
                Assert.True(item.IsLicensed && item.Uid != Guid.Empty);
                Assert.Equal(LabDatabase.Now.AddSeconds(-10), item.Seen);
            }
        }

        [Fact]
        public void Where_with_string_functions_flags_and_local_list()
        {
            using (var db = _lab.Open())
            {
                var part = "id-";
                var codes = new List<string> { "Acid-1", "base-2", "nothing" };
                Assert.Equal(new[] { "Acid-1", "Acid-3" }, db.Items.Where(i => i.Code.ToLower().StartsWith("acid") && i.Code.Contains(part)).Select(i => i.Code).OrderBy(c => c).ToList());
                Assert.Equal(new[] { "Acid-1", "base-2" }, db.Items.Where(i => codes.Contains(i.Code)).Select(i => i.Code).OrderBy(c => c).ToList());
                Assert.Equal(new[] { "L1" }, db.Libraries.Where(l => l.State.HasFlag(LibState.Published) && !l.State.HasFlag(LibState.Discarded)).Select(l => l.Id).ToList());
                Assert.Equal(new[] { "base-2" }, db.Items.Where(i => i.Tags.Any(t => t.Id == "y")).Select(i => i.Code).ToList());
                var newestDraft = db.Items.Where(i => db.Libraries.Where(l => l.Id == i.LibraryId).OrderByDescending(l => l.Version).FirstOrDefault().State == LibState.Draft);
                Assert.Equal(new[] { "Acid-1", "base-2" }, newestDraft.Select(i => i.Code).OrderBy(c => c).ToList());
            }
        }

        [Fact]
        public void Aggregates_any_count_max_min()
        {
            using (var db = _lab.Open())
            {
                Assert.True(db.Items.Any(i => i.IsLicensed));
                Assert.False(db.Libraries.Any(l => l.Id == "none"));
                Assert.Equal(2, db.Items.Count(i => i.Price > 2m));
                Assert.Equal(10m, db.Items.Max(i => i.Price));
                Assert.Equal(1, db.Libraries.Min(l => l.Version));
                Assert.Equal(0, db.Libraries.Where(l => l.Id == "none").Select(l => l.Version).DefaultIfEmpty().Max());
            }
        }

        [Fact]
        public void GroupBy_picks_the_newest_version_per_key()
        {
            using (var db = _lab.Open())
            {
                var newest = db.Libraries.GroupBy(l => l.Id).Select(g => g.OrderByDescending(l => l.Version).FirstOrDefault())
                    .Where(l => !l.State.HasFlag(LibState.Discarded)).Include(l => l.Titles).ToList();
                Assert.Equal(2, newest.Single().Version);
                Assert.Equal(2, newest.Single().Titles.Count);
                Assert.Equal(2, db.Items.GroupBy(i => i.LibraryId).SelectMany(g => g.OrderByDescending(i => i.LibraryVersion).Take(1)).Count());
                var counts = db.Items.GroupBy(i => i.LibraryId).Select(g => new { g.Key, N = g.Count() }).OrderBy(g => g.Key).ToList();
                Assert.Equal("L1:2 L2:1", string.Join(" ", counts.Select(c => c.Key + ":" + c.N)));
            }
        }

        [Fact]
        public void Join_SelectMany_Except_Distinct()
        {
            using (var db = _lab.Open())
            {
                var joined = db.Items.Join(db.Libraries, i => new { i.LibraryId, i.LibraryVersion }, l => new { LibraryId = l.Id, LibraryVersion = l.Version }, (i, l) => new { i.Code, l.CheckedOutTo })
                    .Where(x => x.CheckedOutTo != null).ToList();
                Assert.Equal("base-2", joined.Single().Code);
                Assert.Equal(new[] { "x", "y" }, db.Items.SelectMany(i => i.Tags).Select(t => t.Id).Distinct().OrderBy(t => t).ToList());
                Assert.Equal(new[] { "y", "z" }, db.Tags.Select(t => t.Id).Except(db.Items.Where(i => i.Code == "Acid-1").SelectMany(i => i.Tags).Select(t => t.Id)).OrderBy(t => t).ToList());
            }
        }

        [Fact]
        public void OrderBy_ThenByDescending_Skip_Take_into_a_dto_with_a_nested_first()
        {
            using (var db = _lab.Open())
            {
                var language = "de";
                var page = db.Items.OrderBy(i => i.LibraryId).ThenByDescending(i => i.Price).Skip(1).Take(2)
                    .Select(i => new ItemDto
                    {
                        Code = i.Code,
                        Title = i.Library.Titles.OrderByDescending(t => t.Language == language).ThenByDescending(t => t.Language == i.Library.Data.DefaultLanguage).FirstOrDefault().Text ?? "none"
                    }).ToList();
                Assert.Equal(new[] { "Acid-1:Alfa", "Acid-3:none" }, page.Select(p => p.Code + ":" + p.Title));
            }
        }

        [Fact]
        public void Date_functions()
        {
            using (var db = _lab.Open())
            {
                var online = db.Items.Select(i => new { i.Code, IsOnline = DbFunctions.DiffSeconds(i.Seen, DateTime.UtcNow).Value < 300 }).ToList();
                Assert.Equal(new[] { "Acid-1" }, online.Where(o => o.IsOnline).Select(o => o.Code));
                Assert.Equal(new[] { "Acid-3" }, db.Items.Where(i => i.Seen.Year == 2020 && DbFunctions.AddDays(i.Seen, 1) > i.Seen).Select(i => i.Code).ToList());
            }
        }

        [Fact]
        public void Insert_update_delete_with_a_generated_key_and_transactions()
        {
            using (var db = _lab.Open())
            {
                var item = db.Items.Add(new Item { Code = "new", LibraryId = "L2", LibraryVersion = 1, Seen = LabDatabase.Now });
                db.SaveChanges();
                Assert.True(item.Id > 3);
                item.Price = 7m;
                db.SaveChanges();
                Assert.Equal(7m, db.Items.AsNoTracking().Single(i => i.Id == item.Id).Price);
                db.Items.Remove(item);
                db.SaveChanges();
                Assert.False(db.Items.Any(i => i.Id == item.Id));
            }
            // As the project does it: a TransactionScope left without Complete() rolls back.
            using (new TransactionScope())
            using (var db = _lab.Open())
            {
                db.Items.Add(new Item { Code = "rolled back", LibraryId = "L2", LibraryVersion = 1, Seen = LabDatabase.Now });
                db.SaveChanges();
            }
            using (var db = _lab.Open())
            {
                Assert.False(db.Items.Any(i => i.Code == "rolled back"));
                // The unique index from the generated DDL holds.
                db.Items.Add(new Item { Code = "Acid-1", LibraryId = "L2", LibraryVersion = 1, Seen = LabDatabase.Now });
                Assert.Throws<DbUpdateException>(() => db.SaveChanges());
            }
        }
    }
}
