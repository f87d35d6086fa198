/*
 * Tests MeasurementService through the shared MeasurementHost fixture: Send makes HTTP calls,
 * optionally with an audit entry in a header, Scalar runs parameterized SQL returning one value,
 * Blobs holds stored blobs, Call waits for a recorded outgoing call, and Context opens a database
 * context. Because one host serves every test in the class, blob counts are compared against a
 * baseline taken inside the test. Helpers build spectra, substances and measurements from the
 * host's JCAMP lines, so the expected points (500, 510 and 520) and the export contents follow
 * from those lines. Audited calls first insert an entry row and pass its id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DorriNo.Common.Db;
using MeasurementService.Db.Data;
using MeasurementService.Dto;
using Newtonsoft.Json.Linq;
using Xunit;
using LibraryState = MeasurementService.Db.Data.LibraryState;
using LibraryItemState = MeasurementService.Db.Data.LibraryItemState;
using SpectrumType = MeasurementService.Db.Data.SpectrumType;

namespace Measurement.Tests
{
    /// <summary>
    /// xUnit builds MeasurementHost once and shares it with every test in this class.
    /// </summary>
    public class MeasurementTests : IClassFixture<MeasurementHost>
    {
        private readonly MeasurementHost host;

        public MeasurementTests(MeasurementHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Every spectrum uses the host's JCAMP lines with a peak at 510, so details, CSV and JCAMP
        /// exports can be checked against fixed values.
        /// </summary>
        private static SpectrumDto Spectrum() => new SpectrumDto { Data = MeasurementHost.JcampLines.ToList(), PeakPositions = "510", SignalStrength = 5 };

        private static SubstanceDataDto Substance(string name, string language = "en") => new SubstanceDataDto
        {
            Language = language, Name = name, CasList = new List<string> { "71-43-2" }, RegulatoryType = 1, DataTypes = new List<SubstanceInformationType>(),
            ReferenceUriList = new List<string>(), SynonymList = new List<string>(), CustomData = new SubstanceCustomDataDto { Content = "<p>c</p>" }
        };

        /// <summary>
        /// With an item id, the result has one match (score 90) to that item in library "fl"
        /// version 1, and the item itself is sent along; without one, matches are null and no items
        /// are sent.
        /// </summary>
        private static AddMeasurementDto Measurement(string id, string spectroscopist, int sessionNo, string libraryItemId = null) => new AddMeasurementDto
        {
            ResultEntry = new MeasurementDto
            {
                Id = id, Version = 1, Spectroscopist = spectroscopist, SessionNo = sessionNo, DeviceSerialNumber = "SN1", Time = DateTimeOffset.UtcNow, ProcessedSpectrum = Spectrum(),
                Result = new MeasurementResultDto
                {
                    LibraryIdList = new List<string>(), ScreenType = new List<string>(),
                    ResultMatches = libraryItemId == null ? null : new List<MeasurementResultMatchDto> { new MeasurementResultMatchDto { LibraryItemId = libraryItemId, LibraryId = "fl", LibraryVersion = 1, Score = 90 } }
                }
            },
            LibraryItems = libraryItemId == null ? new List<LibraryItemDto>() : new List<LibraryItemDto>
            {
                new LibraryItemDto { Id = libraryItemId, LibraryId = "fl", LibraryVersion = 1, MeasurementData = new MeasurementDataDto { ProcessedSpectrum = Spectrum() }, SubstanceData = Substance("Benzene") }
            }
        };

        /// <summary>The caller's audit entry, sent in the request's header as the gateway sends it.</summary>
        private AuditLogService.Dto.EntryDto AuditEntry(string operation) => new AuditLogService.Dto.EntryDto
        {
            Id = new AuditLogService.Dto.EntryIdDto(Convert.ToInt32(host.Scalar(
                "INSERT INTO \"AuditLog\".\"Entries\" (\"Version\", \"InitiatorType\", \"InitiatorId\", \"Operation\", \"StartTime\", \"VersionTime\") VALUES (0, @p0, @p1, @p2, now(), now()) RETURNING \"Id\"", "User", "admin", operation))),
            StartTime = "2020-01-02 03:04:05", Initiator = new AuditLogService.Dto.ActorDto(AuditLogService.Dto.ActorTypes.User, new AuditLogService.Dto.ActorIdDto("admin"))
        };

        /// <summary>
        /// Newest session first; the filter is a JSON expression escaped for the query string, e.g.
        /// ["spectroscopist","=","x"], or two of these joined by "or".
        /// </summary>
        private Task<MeasurementInfoListDto> List(string filter) =>
            host.Send<MeasurementInfoListDto>(HttpMethod.Get, "measurements/list?orderBy=sessionNo&orderByDesc=true&filter=" + Uri.EscapeDataString(filter));

        [Fact]
        public async Task Measurements_added_in_a_batch_are_listed_read_edited_exported_and_asked_for()
        {
            // A baseline taken here keeps the check valid when other tests in the shared host have
            // stored blobs.
            var blobs = host.Blobs.Count;
            // One audited batch: only m1 matches item fi1, and m2 matches nothing.
            await host.Send(HttpMethod.Post, "measurements", new AddMeasurementsDto { Measurements = new List<AddMeasurementDto> { Measurement("m1", "anna", 7, "fi1"), Measurement("m2", "bob", 8) } }, AuditEntry("AddMeasurements"));

            // The matched library and item are copied locally as mirrors: the library as Mirror,
            // the item only as PartialMirror.
            Assert.Equal((long)LibraryState.Mirror, Convert.ToInt64(host.Scalar("SELECT \"State\" FROM \"Measurement\".\"Libraries\" WHERE \"Id\" = @p0", "fl")));
            Assert.Equal((long)LibraryItemState.PartialMirror, Convert.ToInt64(host.Scalar("SELECT \"State\" FROM \"Measurement\".\"LibraryItems\" WHERE \"Id\" = @p0", "fi1")));
            // The audit entry gets scope rows for the measurement it touched.
            Assert.NotEqual(0L, Convert.ToInt64(host.Scalar("SELECT count(*) FROM \"AuditLog\".\"EntryScope\" WHERE \"EntityId\" = @p0", "m1")));
            // Exactly three new blobs for this batch.
            Assert.Equal(blobs + 3, host.Blobs.Count);
            // One event names both measurements, as "m1,m2".
            Assert.NotNull(await host.Call(c => c.StartsWith("POST /api/events") && c.Contains("m1,m2")));

            var all = await List("[[\"spectroscopist\",\"=\",\"anna\"],\"or\",[\"spectroscopist\",\"=\",\"bob\"]]");
            var anna = await List("[\"spectroscopist\",\"=\",\"anna\"]");
            // Sorted by session number, descending: session 8 (m2) comes before session 7 (m1).
            Assert.Equal(new[] { "m2", "m1" }, all.Measurements.Select(m => m.Id));
            Assert.Equal("m1", Assert.Single(anna.Measurements).Id);
            // Session numbers are nullable: 7 & 4 is not 0, 8 & 4 is.
            Assert.Equal("m1", Assert.Single((await List("[\"sessionNo\",\"&\",4]")).Measurements).Id);

            var details = await host.Send<MeasurementDetailsDto>(HttpMethod.Get, "measurements/m1");
            // Points come from the spectrum data: X values 500, 510 and 520.
            Assert.Equal(new[] { 500f, 510f, 520f }, details.Points.Select(p => p.X));
            Assert.Equal("fi1", Assert.Single(details.Matches).LibraryItem.Id);
            Assert.Equal(3, details.MatchPoints.Single().Count);

            details.MeasurementData.Notes = "checked";
            await host.Send(HttpMethod.Put, "measurements/m1", new UpdateMeasurementDto { Tag = "edited", MeasurementData = details.MeasurementData, DefaultMatchLibraryItemId = "fi1" });
            var edited = await host.Send<MeasurementDetailsDto>(HttpMethod.Get, "measurements/m1");
            // The edit raises the version from 1 to 2 and keeps the tag, notes and default match.
            Assert.Equal((2, "edited", "checked", "fi1"), (edited.MeasurementData.Version, edited.MeasurementData.Tag, edited.MeasurementData.Notes, edited.DefaultMatchLibraryItemId));

            var jcamp = await host.Send<MeasurementDto>(HttpMethod.Get, "measurements/m1/full/Jcamp");
            var csv = await host.Send<SpectrumDto>(HttpMethod.Get, "measurements/m1/processedSpectrum/Csv");
            // The full JCAMP export returns the stored lines unchanged.
            Assert.Equal(MeasurementHost.JcampLines, jcamp.ProcessedSpectrum.Data);
            // The CSV export is a header line and then one "x, y" row per point.
            Assert.Equal(new[] { "1/CM, COUNTS", "500, 1", "510, 2", "520, 3" }, csv.Data);

            // Asks for m2, already stored, and m9, which isn't.
            await host.Send(HttpMethod.Post, "measurements/ids", new AddMeasurementIdsDto { MeasurementIds = new[] { "m2", "m9" }, IndicatorId = "ind1" });
            var command = await host.Call(c => c.StartsWith("POST /api/commands"));
            // The command sent on carries only m9; m2 is left out.
            Assert.Contains("m9", command);
            Assert.DoesNotContain("m2", command);
        }

        /// <summary>A spec store library with one item in a category, and its spectrum blob in the spec store repository.</summary>
        private void AddSpecStoreItem()
        {
            // Writes straight into the spec store database, not through the service.
            using (var context = host.Context(MeasurementHost.SpecStore))
            {
                // Kept in a variable so its SpectrumDataId can name the blob after saving.
                var spectrum = new MeasurementService.Db.Data.Spectrum { Type = SpectrumType.ProcessedSpectrum, SignalStrength = 4 };
                context.Libraries.Add(new Library
                {
                    Id = "ss-lib", Version = 1, State = LibraryState.Published,
                    Data = new LibraryData { DefaultLanguage = "en", DataTypes = new PersistableSubstanceDataTypeCollection() },
                    LibraryItems = new List<LibraryItem>
                    {
                        new LibraryItem
                        {
                            // The category id "solvents" is the one the spec store URLs below use.
                            Id = "ss1", Categories = new List<Category> { new Category { Id = "solvents", Name = "Solvents" } },
                            MeasurementData = new MeasurementData { ProcessedSpectrum = spectrum, Time = DateTimeOffset.UtcNow },
                            SubstanceData = new SubstanceData { CasList = new PersistableStringCollection(new[] { "108-88-3" }), DataTypes = new PersistableSubstanceDataTypeCollection() },
                            SubstanceLanguageSpecificData = new List<SubstanceLanguageSpecificData>
                            {
                                new SubstanceLanguageSpecificData { Language = "en", Name = "Toluene", SynonymList = new PersistableStringCollection(), ReferenceUriList = new PersistableStringCollection() }
                            }
                        }
                    }
                });
                context.SaveChanges();
                // The blob key is "SpecStore/" plus the spectrum's data id, the spec store
                // repository the item's points are read from.
                host.Blobs["SpecStore/" + spectrum.SpectrumDataId] = MeasurementHost.SpectrumBlob();
            }
        }

        [Fact]
        public async Task A_library_is_created_filled_from_measurements_and_the_spec_store_published_listed_searched_and_removed()
        {
            AddSpecStoreItem();
            var categories = await host.Send<List<CategoryDto>>(HttpMethod.Get, "specStore/categories");
            var items = await host.Send<List<SpecStoreItemInfoDto>>(HttpMethod.Get, "specStore/solvents/items?language=en");
            var item = await host.Send<LibraryItemDetailsDto>(HttpMethod.Get, "specStore/solvents/items/ss1?language=en");
            // One category holding the one seeded item.
            Assert.Equal(("solvents", "Solvents", 1), (categories.Single().Id, categories.Single().Name, categories.Single().ItemCount));
            // The seeded item costs 1.
            Assert.Equal(("ss1", "Toluene", 1), (items.Single().Id, items.Single().Name, items.Single().Cost));
            Assert.Equal(3, item.Points.Count);

            // lm1 carries no match, so a new substance has to be made when it becomes a library
            // item.
            await host.Send(HttpMethod.Post, "measurements", new AddMeasurementsDto { Measurements = new List<AddMeasurementDto> { Measurement("lm1", "carl", 1) } });
            var created = await host.Send<AddLibraryResultDto>(HttpMethod.Post, "libraries", new LibraryBaseDto { DefaultLanguage = "en", Language = "en", Title = "Mine", DataTypes = new List<MeasurementService.Dto.SubstanceDataType>() });
            // Audited, as through the gateway: lm1 matches no library item, so its substance data is made new.
            var fromMeasurements = Newtonsoft.Json.JsonConvert.DeserializeObject<AddLibraryItemsResultDto>(await host.Send(HttpMethod.Post, $"libraries/{created.Id}/items", new AddLibraryItemsDto { LibraryItemSource = LibraryItemSource.Measurements, ObjectIds = new[] { "lm1" } }, AuditEntry("AddLibraryItems")));
            // Items copied from the spec store are reported as licensed ids, not plain item ids.
            var fromSpecStore = await host.Send<AddLibraryItemsResultDto>(HttpMethod.Post, $"libraries/{created.Id}/items", new AddLibraryItemsDto { LibraryItemSource = LibraryItemSource.SpecStore, FromCategoryId = "solvents", ObjectIds = new[] { "ss1" } });
            Assert.Equal(new[] { "lm1" }, fromMeasurements.ItemIds);
            Assert.Equal(new[] { "ss1" }, fromSpecStore.LicensedItemIds);

            // The spec store item's spectrum was copied to the tenant's repository, where the library item is read from.
            var copied = await host.Send<LibraryItemDetailsDto>(HttpMethod.Get, $"libraries/{created.Id}/1/items/ss1?language=en");
            Assert.Equal(3, copied.Points.Count);

            // Publishes version 1 of the new library.
            await host.Send(HttpMethod.Post, $"libraries/{created.Id}/1/state?state=Published");
            var listed = (await host.Send<LibraryWithExtendedInfoListDto>(HttpMethod.Get, "libraries?language=en")).LibrariesWithExtendedInfo.Single(l => l.Id == created.Id);
            // Two items, lm1 and ss1, and published version 1.
            Assert.Equal(("Mine", 2, 1), (listed.Title, listed.ItemCount, listed.Versions.PublishedVersion));

            // Searching by a name prefix finds the copied spec store item in the new library.
            var found = await host.Send<List<LibrarySearchItemDto>>(HttpMethod.Get, "libraries/search?search=Tolu&language=en");
            Assert.Contains(found, f => f.Id == "ss1" && f.LibraryId == created.Id);

            // After deletion the library no longer appears in the list.
            await host.Send(HttpMethod.Delete, $"libraries/{created.Id}");
            Assert.DoesNotContain((await host.Send<LibraryWithExtendedInfoListDto>(HttpMethod.Get, "libraries?language=en")).LibrariesWithExtendedInfo, l => l.Id == created.Id);
        }

        [Fact]
        public async Task Factory_items_are_imported_their_spectra_updated_and_the_library_files_made()
        {
            // The id and version are given in the path, so the library is "fac" version 1.
            await host.Send(HttpMethod.Post, "libraries/fac/1", new LibraryBaseDto { DefaultLanguage = "en_gb", Language = "en_gb", Title = "Factory", DataTypes = new List<MeasurementService.Dto.SubstanceDataType>() });
            await host.Send(HttpMethod.Post, "libraries/factoryItems", new AddFactoryLibraryItemsDto
            {
                LibraryItems = new List<FactoryLibraryItemDto>
                {
                    new FactoryLibraryItemDto { Id = "f1", LibraryId = "fac", LibraryVersion = 1, DefaultLanguage = "en_gb", CategoryIds = new List<string>(), MeasurementData = new MeasurementDataDto { ProcessedSpectrum = Spectrum() }, SubstanceData = new List<SubstanceDataDto> { Substance("Benzene", "en_gb") } }
                }
            });
            var before = await host.Send<List<FactoryLibraryItemDto>>(HttpMethod.Get, "libraries/fac/1/factoryItems");
            // Factory items read back with the spectrum lines they were imported with.
            Assert.Equal(MeasurementHost.JcampLines, Assert.Single(before).MeasurementData.ProcessedSpectrum.Data);

            var blobs = host.Blobs.Count;
            var updated = Spectrum();
            updated.PeakPositions = "520";
            // Items are matched by MeasurementId; the update stores exactly one new blob and
            // changes the peak positions to 520.
            await host.Send(HttpMethod.Post, "libraries/spectra", new UpdateSpectrasDto { UpdateItems = new List<UpdateSpectraDto> { new UpdateSpectraDto { MeasurementId = "f1", ProcessedSpectrum = updated } } });
            Assert.Equal(blobs + 1, host.Blobs.Count);
            Assert.Equal("520", (await host.Send<List<FactoryLibraryItemDto>>(HttpMethod.Get, "libraries/fac/1/factoryItems")).Single().MeasurementData.ProcessedSpectrum.PeakPositions);

            var spectra = JObject.Parse(await host.Send(HttpMethod.Get, "libraries/fac/1/spectra"));
            var substance = JObject.Parse(await host.Send(HttpMethod.Get, "libraries/fac/1/substance?indicatorLanguage=en"));
            Assert.Equal("201-f1", (string)spectra.SelectToken("spectralDb.dbRecords[0].entryId"));
            Assert.Equal("Benzene", (string)spectra.SelectToken("spectralDb.dbRecords[0].entryCompoundInfo.entryName"));
            Assert.Equal("101-f1", (string)substance.SelectTokens("$..entryId").First(t => ((string)t).StartsWith("101-")));

            var zip = await host.Http.GetByteArrayAsync("libraries/export?libraryIds=fac/1");
            // The export is a ZIP archive, which starts with the "PK" signature.
            Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(zip, 0, 2));

            // Checked out to another user, the library's items are still read, in its default language.
            host.Scalar("UPDATE \"Measurement\".\"Libraries\" SET \"CheckedOutTo\" = @p0 WHERE \"Id\" = @p1", "bob", "fac");
            // With the library checked out to another user, the item still reads back in the
            // default language, en_gb.
            Assert.Equal("en_gb", (await host.Send<LibraryItemDetailsDto>(HttpMethod.Get, "libraries/fac/1/items/f1?language=en_gb")).LibraryLanguage);
        }

        [Fact]
        public async Task An_image_capture_is_added_with_its_file_updated_and_listed()
        {
            // The notes are HTML; the list shows them as plain text.
            await host.Send(HttpMethod.Post, "imageCapture", new ImageCaptureDto { Id = "ic1", Path = "images/ic1.png", Filename = "ic1.png", Notes = "<b>first</b>" });
            // The client (MeasurementService.Client, RestEase) sends the file as raw bytes with no content type.
            (await host.Http.PostAsync("imageCapture/ic1/file", new ByteArrayContent(new byte[] { 1, 2, 3 }))).EnsureSuccessStatusCode();
            // Updating with the same id raises the version to 2.
            await host.Send(HttpMethod.Put, "imageCapture", new ImageCaptureDto { Id = "ic1", Path = "images/ic1.png", Filename = "ic1.png", Notes = "<b>second</b>" });

            var list = JObject.Parse(await host.Send(HttpMethod.Get, "imageCapture/list"));
            var read = await host.Send<ImageCaptureDto>(HttpMethod.Get, "imageCapture/ic1");
            // The list shows the latest notes with their HTML tags removed.
            Assert.Equal("second", (string)list.SelectToken("ImageCaptures[0].NotesAsText"));
            Assert.Equal(2, read.Version);
            Assert.Equal(new byte[] { 1, 2, 3 }, await host.Http.GetByteArrayAsync("imageCapture/ic1/file"));
            // A capture with no stored file answers 404.
            Assert.Equal(System.Net.HttpStatusCode.NotFound, (await host.Http.GetAsync("imageCapture/none/file")).StatusCode);
            // Image capture changes also post an event.
            Assert.NotNull(await host.Call(c => c.StartsWith("POST /api/events") && c.Contains("ImageCapture")));
        }
    }
}
