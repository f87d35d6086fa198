namespace CaseReportService.Db.Data
{
    /// <summary>
    /// Stored as integers, so add new members only at the end; reordering changes what existing
    /// rows mean.
    /// </summary>
    public enum CaseReportItemType
    {
        Measurement,      // ItemValue holds measurement GUID.
        ImageCapture,     // ItemValue holds image GUID.
        CustomLogo,       // ItemValue holds image GUID.
        Image,            // ItemValue holds image name, may or may not exist in database.
        Html              // ItemValue holds html document contents.
    }
}
