/*
 * Action filter that runs before a Web API action and stops it unless the action arguments contain
 * an indicatorId that the resolved indicator service reports as existing. A missing argument gives
 * 400 and an unknown id gives 404; both are thrown as HttpResponseException, so the action body
 * never runs.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Web.Http.Results;
using DorriNo.Common.Web.Extensions;
using RalvoRix.Services;

namespace RalvoRix.Attributes
{
    public class IndicatorRequiredAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var args = actionContext.ActionArguments;

            if (!args.ContainsKey("indicatorId"))
            {
                throw new HttpResponseException(actionContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, "IndicatorId is missing."));
            }
            var indicatorService = actionContext.Resolve<IIndicatorService>();

            // The "as" cast yields null when the bound value is not a string, and that null is
            // still passed to IndicatorExists.
            var indicatorId = args["indicatorId"] as string;

            if (!indicatorService.IndicatorExists(indicatorId))
            {
                throw new HttpResponseException(actionContext.Request.CreateErrorResponse(HttpStatusCode.NotFound, "Indicator not found."));
            }

            base.OnActionExecuting(actionContext);
        }
    }
}
