/*
 * Contract for asynchronously inserting one HttpEntry record into a store.
 */
using System.Threading.Tasks;

namespace DorriNo.Common.Web.Owin.Tracking
{
    public interface IHttpTrackingStore
    {
        Task InsertRecordAsync(HttpEntry record);
    }
}
