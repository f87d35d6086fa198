/*
 * An Autofac module holding a service URL and a media type. The media type starts as JSON, and
 * assigning null keeps the current value.
 */
namespace DorriNo.Common.Client
{
    public class ClientModule : global::Autofac.Module
    {
        public string ServiceUrl { get; set; }

        private string mediaType = "application/json";

        public string MediaType
        {
            get => mediaType;

            set
            {
                if (value != null)
                {
                    mediaType = value;
                }
            }
        }
    }
}
