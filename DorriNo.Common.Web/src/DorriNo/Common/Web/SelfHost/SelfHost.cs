namespace DorriNo.Common.Web.SelfHost
{
    public static class SelfHost
    {
        /// <summary>
        /// True when the OWIN pipeline runs on the self-hosting HttpListener server rather than in
        /// IIS. Every host here is the HttpListener one, hence the default.
        /// </summary>
        public static bool SelfHosted { get; set; } = true;
    }
}
