using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using ConfigurationService.Dto;
using ConfigurationService.Repository.Data;
using ConfigurationService.Repository.Interfaces;

namespace ConfigurationService.Controllers
{
    /// <summary>
    /// The routes ConfigurationServiceClient reads, relative to the service's URL.
    /// </summary>
    [RoutePrefix("properties")]
    public class PropertiesController : ApiController
    {
        private readonly IConfigurationRepository repository;
        private readonly ConfigurationDbContext dbContext;

        public PropertiesController(IConfigurationRepository repository, ConfigurationDbContext dbContext)
        {
            this.repository = repository;
            this.dbContext = dbContext;
        }

        /// <summary>
        /// An unknown property is a 404 without a body, which the client reads as no data and
        /// answers with the descriptor's default.
        /// </summary>
        [Route("{realm}/{name}"), HttpGet]
        public IHttpActionResult GetProperty(string realm, string name)
        {
            var properties = repository.GetConfiguration(realm, name);
            if (properties == null)
            {
                return NotFound();
            }
            return Ok(ToDto(properties));
        }

        [Route("{realm}"), HttpGet]
        public IEnumerable<Property> GetProperties(string realm)
        {
            return dbContext.Properties.Where(p => p.Realm == realm).ToList().Select(ToDto);
        }

        private static Property ToDto(Properties p)
        {
            return new Property { Realm = p.Realm, Name = p.Name, Value = p.Value, Updated = p.Updated };
        }
    }
}
