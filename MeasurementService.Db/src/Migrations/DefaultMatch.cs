/*
 * Adds an optional reference from each measurement row to a library item, made of three columns
 * that match the item's three-part key of id, library id and library version, and removes it again
 * on rollback. Up adds the columns, indexes them together, then ties them to the library items
 * table. Down runs those steps in reverse.
 */
using System;
using System.Data.Entity.Migrations;

namespace MeasurementService.Db.Migrations
{
    public partial class DefaultMatch : DbMigration
    {
        public override void Up()
        {
            AddColumn("Measurement.Measurements", "DefaultMatchLibraryItem_Id", c => c.String(maxLength: 128));
            AddColumn("Measurement.Measurements", "DefaultMatchLibraryItem_LibraryId", c => c.String(maxLength: 128));
            // No nullable argument is given, so the column allows null and existing rows are left
            // with no default match.
            AddColumn("Measurement.Measurements", "DefaultMatchLibraryItem_LibraryVersion", c => c.Int());
            CreateIndex("Measurement.Measurements", new[] { "DefaultMatchLibraryItem_Id", "DefaultMatchLibraryItem_LibraryId", "DefaultMatchLibraryItem_LibraryVersion" });
            // Columns pair by position: the first local column points at Id, the second at
            // LibraryId and the third at LibraryVersion.
            AddForeignKey("Measurement.Measurements", new[] { "DefaultMatchLibraryItem_Id", "DefaultMatchLibraryItem_LibraryId", "DefaultMatchLibraryItem_LibraryVersion" }, "Measurement.LibraryItems", new[] { "Id", "LibraryId", "LibraryVersion" });
        }
        
        public override void Down()
        {
            // The key goes first because it depends on the index and columns removed after it.
            DropForeignKey("Measurement.Measurements", new[] { "DefaultMatchLibraryItem_Id", "DefaultMatchLibraryItem_LibraryId", "DefaultMatchLibraryItem_LibraryVersion" }, "Measurement.LibraryItems");
            DropIndex("Measurement.Measurements", new[] { "DefaultMatchLibraryItem_Id", "DefaultMatchLibraryItem_LibraryId", "DefaultMatchLibraryItem_LibraryVersion" });
            DropColumn("Measurement.Measurements", "DefaultMatchLibraryItem_LibraryVersion");
            DropColumn("Measurement.Measurements", "DefaultMatchLibraryItem_LibraryId");
            DropColumn("Measurement.Measurements", "DefaultMatchLibraryItem_Id");
        }
    }
}
