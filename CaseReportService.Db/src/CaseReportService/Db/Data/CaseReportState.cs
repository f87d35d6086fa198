/*
 * Lifecycle states of a report, stored by their integer values.
 */
namespace CaseReportService.Db.Data
{
    public enum CaseReportState
    {
        Inactive = 0,
        Active   = 1,
        Deleted  = 1073741824
    }
}
