using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace EntityFramework.Tests
{
    // A small model with the shapes the project's EF contexts have: composite keys, flags enums, a complex
    // type, many-to-many tables, a store-generated key and a unique index, in a schema of its own.
    [Flags]
    public enum LibState { None = 0, Draft = 1, Published = 2, Discarded = 4 }

    public class LibData { public string DefaultLanguage { get; set; } }

    public class Library
    {
        [Key, Column(Order = 0)] public string Id { get; set; }
        [Key, Column(Order = 1)] public int Version { get; set; }
        public LibState State { get; set; }
        public string CheckedOutTo { get; set; }
        public LibData Data { get; set; } = new LibData();
        public DateTimeOffset Created { get; set; }
        public virtual ICollection<Title> Titles { get; set; }
    }

    public class Title
    {
        public int Id { get; set; }
        public string Language { get; set; }
        public string Text { get; set; }
    }

    public class Item
    {
        public int Id { get; set; }
        [Index(IsUnique = true), MaxLength(50)] public string Code { get; set; }
        public string LibraryId { get; set; }
        public int LibraryVersion { get; set; }
        [ForeignKey("LibraryId,LibraryVersion")] public virtual Library Library { get; set; }
        public decimal Price { get; set; }
        public Guid Uid { get; set; }
        public byte[] Blob { get; set; }
        public bool IsLicensed { get; set; }
        public DateTime Seen { get; set; }
        public virtual ICollection<Tag> Tags { get; set; }
    }

    public class Tag
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class ItemDto { public string Code { get; set; } public string Title { get; set; } }

    public class LabContext : DbContext
    {
        public LabContext(string connectionString) : base(connectionString) { }

        public DbSet<Library> Libraries { get; set; }
        public DbSet<Item> Items { get; set; }
        public DbSet<Tag> Tags { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema("Lab");
            modelBuilder.Entity<Library>().HasMany(l => l.Titles).WithMany().Map(m => m.MapLeftKey("LibraryId", "LibraryVersion").MapRightKey("TitleId").ToTable("LibraryTitles"));
            modelBuilder.Entity<Item>().HasMany(i => i.Tags).WithMany();
        }
    }
}
