using System.Net;
using System.Net.Http;
using System.Web.Http.Filters;

using AutoMapper;

namespace DorriNo.Common.Web.Validation
{
    /// <summary>
    /// A mapping that fails on the caller's data (a value that does not parse, a missing item) is
    /// the caller's error: answers 400 with the message of the exception the mapping threw.
    /// </summary>
    public class CatchAutoMapperException : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Exception is AutoMapperMappingException mappingException)
            {
                actionExecutedContext.Response = actionExecutedContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, mappingException.GetBaseException().Message);
            }
        }
    }
}
