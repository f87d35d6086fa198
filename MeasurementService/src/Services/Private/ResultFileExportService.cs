using DorriNo.Common.Autofac;
using DorriNo.Common.Client;
using log4net;
using Newtonsoft.Json;
using MeasurementService.Db.Repositories;
using System.IO.Abstractions;
using System.Net.Http;
using System.Net.Http.Headers;
using DorriNo.Zipping;

namespace MeasurementService.Services.Private
{
    /// <summary>
    /// The result file export service.
    /// </summary>
    [InstancePerRequest]
    class ResultFileExportService : IResultFileExportService
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ResultFileExportService()
        {
        }
    }
}
