using System.Threading.Tasks;

using DorriNo.Common.Web.Extensions;

using Microsoft.Owin;

using Stopwatch = System.Diagnostics.Stopwatch;
using System.Web;

namespace DorriNo.Common.Web.Owin.Middleware {
    /// <summary>
    /// Measures request time and reports it in milliseconds in the X-CD-Timer header.
    /// </summary>
    public class TimerMiddleware : DorriNoOwinMiddleware {
        public const string TimerHeaderName = "X-CD-Timer";

        public TimerMiddleware(Microsoft.Owin.OwinMiddleware next)
            : base(next) {
        }

        protected override Task<bool> BeforeNext(IOwinContext ctx) {
            var stopWatch = Stopwatch.StartNew();

            ctx.SetTimer(stopWatch);

            //self-hosts webserver does not use system.WebServer middleware, so we need to touch a 
            //value in a deeper layer to get correct measurements (for local testing)
            if (SelfHost.SelfHost.SelfHosted) {
                ctx.Response.OnSendingHeaders(state => {
                    SetTimerHeader(stopWatch, (IOwinResponse)state);

                }, ctx.Response);
            }

            return Task.FromResult(true);
        }

        protected override Task AfterNext(IOwinContext ctx) {
            // Self-hosted requests get the header from the OnSendingHeaders callback. Skipping
            // here keeps the header from being appended twice.
            if (!SelfHost.SelfHost.SelfHosted) {
                SetTimerHeader(ctx.GetTimer(), ctx.Response);
            }
            return Task.CompletedTask;
        }

        private static void SetTimerHeader(Stopwatch timer, IOwinResponse response) {
            // Stopping here means the value covers the time up to the header write, or up to the
            // end of the pipeline.
            timer.Stop();
            
            var elapsedTime = timer.ElapsedMilliseconds;

            try {
                response.Headers.Append(TimerHeaderName, elapsedTime.ToString());
            }
            catch (HttpException) {
                //might fail because the headers have already been sent
            }
        }
    }
}
