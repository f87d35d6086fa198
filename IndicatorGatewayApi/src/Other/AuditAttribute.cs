/*
 * Supplies the audit base attribute with the caller's serial number, found by looking up the
 * heartbeat recorded for the request's remote IP address.
 */
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using DorriNo.Common.Web.Audit;
using DorriNo.Common.Web.Extensions;
using RalvoRix.Dto;

namespace IndicatorGatewayApi.Other
{
    public class AuditAttribute : DorriNo.Common.Web.Audit.AuditAttribute
    {
        public AuditAttribute(string operation = null) : base(operation) { }

        protected override string GetSerialNumber(HttpActionContext actionContext)
        {
            var ip = actionContext.Request.GetOwinContext().Request.RemoteIpAddress;

            var heartbeatApi = actionContext.Resolve<RalvoRix.Client.IHeartbeatApi>();

            var task = heartbeatApi.GetHeartBeatByIp(ip);

            // Blocks the request thread until the lookup ends; a failed lookup surfaces as an
            // AggregateException.
            task.Wait();

            return task.Result.SerialNumber;
        }
    }
}
