/*
 * Tests the measurement repositories against one data set that AddData writes once and that all
 * three tests share. Each test first reads Data.Value, so whichever test runs first does the
 * seeding and the others reuse the rows. The data covers library version numbering, which item
 * rows count as live in a version, search by name or CAS, and a measurement whose active version
 * takes its result from an older version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using DorriNo.Common.Db;
using MeasurementService.Db.Data;
using MeasurementService.Db.Repositories;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The Measurement repositories on the tenant database: one library "lib" with a published version 1, a draft
    /// version 2 and a discarded version 3, its items and categories, and a measurement matching one item.
    /// </summary>
    [Collection("Database")]
    public class MeasurementRepositoryTests
    {
        /// <summary>
        /// Lazy runs AddData at most once per test run and caches an exception as well, so a failed
        /// seeding fails every test that reads Data.Value.
        /// </summary>
        private static readonly Lazy<bool> Data = new Lazy<bool>(AddData);

        private static ILifetimeScope Request() => ServiceRequest.Begin<MeasurementDbContext>("MeasurementService.Db");

        private static SubstanceLanguageSpecificData Language(string language, string name) =>
            new SubstanceLanguageSpecificData { Language = language, Name = name, SynonymList = new PersistableStringCollection(), ReferenceUriList = new PersistableStringCollection() };

        /// <summary>
        /// English gets the name as given and German gets it with " (de)" added, so "Ethanol"
        /// becomes "Ethanol (de)"; each item has one CAS entry.
        /// </summary>
        private static LibraryItem Item(string id, int version, string name, string cas, LibraryItemState state = LibraryItemState.Default, params Category[] categories) =>
            new LibraryItem
            {
                Id = id, LibraryId = "lib", LibraryVersion = version, State = state, Categories = categories.ToList(),
                SubstanceData = new SubstanceData { CasList = new PersistableStringCollection(new[] { cas }), DataTypes = new PersistableSubstanceDataTypeCollection() },
                SubstanceLanguageSpecificData = new List<SubstanceLanguageSpecificData> { Language("de", name + " (de)"), Language("en", name) }
            };

        private static bool AddData()
        {
            using (var request = Request())
            {
                var libraries = request.Repository<ILibraryRepository>();
                libraries.Add(new Library { Id = "lib", Version = 1, State = LibraryState.Published });
                libraries.Add(new Library
                {
                    Id = "lib", Version = 2, State = LibraryState.Draft,
                    Data = new LibraryData { DefaultLanguage = "en", DataTypes = new PersistableSubstanceDataTypeCollection() },
                    LanguageSpecificData = new List<LibraryLanguageSpecificData> { new LibraryLanguageSpecificData { Language = "en", Title = "Library" }, new LibraryLanguageSpecificData { Language = "de", Title = "Bibliothek" } }
                });
                // Version 3 is discarded, which the version tests use to show that its number
                // stays taken.
                libraries.Add(new Library { Id = "lib", Version = 3, State = LibraryState.DiscardedVersion });
                // This repository is made through the two-argument factory, which names the
                // database type explicitly.
                var items = request.Resolve<Func<AccessMode, DatabaseType, ILibraryItemRepository>>()(AccessMode.ReadWrite, DatabaseType.MeasurementDatabase);
                items.Add(Item("ethanol", 1, "Ethanol", "64-17-5", LibraryItemState.Default, new Category { Id = "solvent", Name = "Solvents" }));
                // Both version 1 items carry a category with id "solvent", which later gives that
                // category an item count of 2.
                items.Add(Item("acetone", 1, "Acetone", "67-64-1", LibraryItemState.Default, new Category { Id = "solvent", Name = "Solvents" }));
                items.Add(Item("ethanol", 2, "Ethanol absolute", "64-17-5"));
                // In version 2, ethanol gets a new live row and acetone a Deleted one, which
                // leaves ethanol as the only live item of version 2.
                items.Add(Item("acetone", 2, "Acetone", "67-64-1", LibraryItemState.Deleted));
                items.Add(Item("ethane", 3, "Ethane", "74-84-0"));
                libraries.Add(new Library { Id = "draft", Version = 1, State = LibraryState.Draft });
                var water = Item("water", 1, "Water", "7732-18-5");
                // LibraryId is overwritten after Item has set it to "lib".
                water.LibraryId = "draft";
                items.Add(water);

                // A measurement whose version 1 holds the result and whose active version 2 borrows it.
                var measurements = request.Repository<IMeasurementRepository>();
                // The match points at ethanol's version 2 row with score 90, which the measurement
                // test reads back.
                var match = new MeasurementResultMatch { LibraryItem = items.GetLibraryItemCreatedInVersion("lib", 2, "ethanol"), Score = 90 };
                measurements.Add(new Measurement
                {
                    Id = "m", Version = 1,
                    Result = new MeasurementResult { LibraryIdList = new PersistableStringCollection(new[] { "lib" }), ScreenType = new PersistableStringCollection(), ResultMatches = new List<MeasurementResultMatch> { match } }
                }, "admin", false);
                // Version 2 has no result of its own; the test expects it to take the result of
                // version 1.
                measurements.Add(new Measurement { Id = "m", Version = 2, State = MeasurementState.Active }, "admin", false);
                // One SaveChanges writes all libraries, items and measurements.
                request.Resolve<TenantUnitOfWork<MeasurementDbContext>>().SaveChanges();
            }
            return true;
        }

        [Fact]
        public void LibraryVersionsSkipDiscardedOnesButNeverHandTheirNumbersOutAgain()
        {
            Assert.True(Data.Value);
            using (var request = Request())
            {
                var libraries = request.Repository<ILibraryRepository>(AccessMode.ReadOnly);
                // The latest version skips discarded version 3, giving 2, but the next number is
                // 4, so 3 is never handed out again.
                Assert.Equal(2, libraries.GetLatestVersionNo("lib"));
                Assert.Equal(4, libraries.GetNextVersionNo("lib"));
                Assert.Equal(0, libraries.GetLatestVersionNo("none"));
                var versions = libraries.GetVersions("lib", "ann");
                Assert.Equal(1, versions.PublishedVersion);
                Assert.Equal(2, versions.DraftVersion);
                Assert.Equal(new[] { 1 }, versions.AllPublishedVersions);
                // The German listing shows draft version 2 with its German title and one item,
                // ethanol.
                var library = libraries.GetLibraries("de").Single(l => l.Library.Id == "lib");
                Assert.Equal(2, library.Library.Version);
                Assert.Equal("Bibliothek", library.LanguageSpecificData.Title);
                Assert.Equal(1, library.ItemCount);
                // "fr" has no title, so the result is "Library", the title in the library's
                // default language "en".
                var extended = libraries.GetWithExtendedInfo("lib", 2, "fr", "ann");
                Assert.Equal("Library", extended.LanguageSpecificData.Title);
                Assert.Equal(new[] { "de", "en" }, extended.Languages.OrderBy(l => l));
                Assert.Equal(1, extended.ItemCount);
            }
        }

        [Fact]
        public void LibraryItemsAreTheNewestLiveRowsAndTheSearchFindsThemByNameOrCas()
        {
            Assert.True(Data.Value);
            using (var request = Request())
            {
                var items = request.Repository<ILibraryItemRepository>(AccessMode.ReadOnly);
                // Version 1 has ethanol and acetone; version 2 has only ethanol, because acetone's
                // version 2 row is Deleted.
                Assert.Equal(2, items.CountLibraryItems("lib", 1));
                Assert.Equal(1, items.CountLibraryItems("lib", 2));
                var item = items.GetLibraryItems("lib", 2, "fr").Single();
                Assert.Equal(2, item.LibraryItem.LibraryVersion);
                Assert.Equal("Ethanol absolute", item.SubstanceLanguageSpecificData.Name);
                // Ethane also starts with "Eth" but exists only in discarded version 3, so ethanol
                // is the single match.
                var found = items.GetLibraryItemsMatching("Eth", "de").Single();
                Assert.Equal("ethanol", found.Id);
                Assert.Equal("Ethanol absolute (de)", found.Name);
                Assert.Equal("Bibliothek", found.Library);
                Assert.Equal(2, found.LibraryVersion);
                Assert.Equal("ethanol", items.GetLibraryItemsMatching("64-", "en").Single().Id);
                Assert.Equal("ethanol", items.GetLibraryItemsMatching("eTH", "de").Single().Id);
                // A CAS fragment from the middle finds nothing, while "64-" finds ethanol, so the
                // CAS match as tested is anchored at the start.
                Assert.Empty(items.GetLibraryItemsMatching("-17", "en"));
                Assert.Null(items.GetLibraryItem("lib", 2, "acetone"));
                // The extra true argument returns the Deleted row that the plain call hides.
                Assert.Equal(LibraryItemState.Deleted, items.GetLibraryItem("lib", 2, "acetone", true).State);
                var withData = items.GetLibraryItemsWithData("lib", 1).OrderBy(i => i.Id).ToList();
                Assert.Equal(new[] { "acetone", "ethanol" }, withData.Select(i => i.Id));
                Assert.Equal("64-17-5", withData[1].SubstanceData.CasList.Single());
                Assert.Equal("solvent", withData[1].Categories.Single().Id);
                Assert.Equal("draft", items.GetDraftLibraryItems("water").Single().LibraryId);
                Assert.Empty(items.GetDraftLibraryItems("ethanol"));
                Assert.Equal("Ethanol", items.GetCategoryItems("solvent", "en").Single(i => i.LibraryItem.Id == "ethanol").SubstanceLanguageSpecificData.Name);
                var categories = request.Resolve<Func<AccessMode, DatabaseType, ICategoryRepository>>()(AccessMode.ReadOnly, DatabaseType.TenantDatabase).GetCategories();
                // The count of 2 comes from the two version 1 items that carry "solvent".
                Assert.Equal(2, categories.Single(c => c.Id == "solvent").ItemCount);
            }
        }

        [Fact]
        public void ActiveMeasurementBorrowsTheResultOfVersionOneWithItsLibraryItems()
        {
            Assert.True(Data.Value);
            using (var request = Request())
            {
                var measurements = request.Repository<IMeasurementRepository>(AccessMode.ReadOnly);
                // The active version is 2, although the result lies in version 1.
                Assert.Equal(2, measurements.GetActiveVersion("m"));
                var measurement = measurements.GetActiveWithResultLibraryitem("m");
                Assert.Equal(2, measurement.Version);
                var match = measurement.Result.ResultMatches.Single();
                Assert.Equal(90, match.Score);
                // The borrowed match comes with its library item's language rows loaded, both "de"
                // and "en".
                Assert.Equal(new[] { "de", "en" }, match.LibraryItem.SubstanceLanguageSpecificData.Select(l => l.Language).OrderBy(l => l));
                Assert.Equal(new[] { "lib" }, measurements.GetResult("m").LibraryIdList);
                Assert.Null(measurements.GetActiveWithResultLibraryitem("none"));
            }
        }
    }
}
