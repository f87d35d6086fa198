/*
 * Library item shapes. FactoryLibraryItemDto carries a list of substance data, category ids and a
 * default language, while LibraryItemDto carries a single SubstanceDataDto and a tag.
 * LibraryItemDetailsDto wraps a LibraryItemDto together with its points and library version
 * information. SpecStoreItemInfoDto extends the item summary with a Cost.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MeasurementService.Dto
{
    /// <summary>
    /// Flags enum: Default is 0 with no bits set, and Deleted is the single bit 2^30, the same
    /// value as LibraryState.Deleted.
    /// </summary>
    [Flags]
    public enum LibraryItemState
    {
        Default = 0,
        Deleted = 1073741824
    }

    public class FactoryLibraryItemDto
    {
        public string Id { get; set; }
        public string LibraryId { get; set; }
        public int LibraryVersion { get; set; }
        public MeasurementDataDto MeasurementData { get; set; }
        public IList<SubstanceDataDto> SubstanceData { get; set; }
        public IList<string> CategoryIds { get; set; }
        public string DefaultLanguage { get; set; }
        public bool IsLicensed { get; set; }
    }
    /// <summary>
    /// Carries only measurement data, a tag and a default match item id; the Id, Version and Result
    /// of MeasurementDto are absent.
    /// </summary>
    public class UpdateMeasurementDto
    {
        public MeasurementDataDto MeasurementData { get; set; }
        public string Tag { get; set; }
        public string DefaultMatchLibraryItemId { get; set; }
    }
    /// <summary>
    /// Inherits every LibraryItemInfoDto field and adds an integer Cost.
    /// </summary>
    public class SpecStoreItemInfoDto : LibraryItemInfoDto
    {
        public int Cost { get; set; }
    }

    public class LibraryItemInfoDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<string> CasList { get; set; }
        public double Quality { get; set; }
        public string Tag { get; set; }
        public int RegulatoryType { get; set; }
        public IList<SubstanceInformationType> DataTypes { get; set; }
    }

    public class LibraryItemDto
    {
        public string Id { get; set; }
        public string LibraryId { get; set; }
        public int LibraryVersion { get; set; }
        public MeasurementDataDto MeasurementData { get; set; }
        public SubstanceDataDto SubstanceData { get; set; }
        public string Tag { get; set; }
        public bool IsLicensed { get; set; }
    }

    public class LibraryItemDetailsDto
    {
        public LibraryItemDto Item { get; set; }
        public IList<PointDto> Points { get; set; }
        public int LibraryVersion { get; set; }
        public string LibraryLanguage { get; set; }
        public LibraryVersionsDto Versions { get; set; }
    }
}
