/*
 * Serves page content items that are stored as JSON files under the web root's Content folder and
 * deserialized into content DTOs. The header and the user guide are looked up first in a subfolder
 * named after the current application language and, when absent there, in the Content folder
 * itself. Files are read synchronously and returned as already completed tasks.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using WebAppGatewayApi.Dto;
using WebAppGatewayApi.Services;

namespace DorriNo.StandaloneApp.Backend.Services
{
    public class ContentService : IContentService
    {
        private readonly IFileSystem fileSystem;
        private readonly ISettings settings;

        public ContentService(IFileSystem fileSystem, ISettings settings)
        {
            this.fileSystem = fileSystem;
            this.settings = settings;
        }

        public Task<IEnumerable<ContentItemDto>> GetNews()
        {
            throw new System.NotImplementedException();
        }

        public Task<ContentItemDto> GetItem(string id)
        {
            throw new System.NotImplementedException();
        }

        public Task<IEnumerable<ContentItemDto>> GetVideos()
        {
            throw new System.NotImplementedException();
        }

        public Task<ContentItemDto> GetFooter()
        {
            throw new System.NotImplementedException();
        }

        public Task<ContentItemDto> GetHeader()
        {
            return GetTranslatedContentItem("header.json");
        }

        private Task<ContentItemDto> GetTranslatedContentItem(string jsonFile)
        {
            // AppSettings.Language names the subfolder; for example, "de" looks for
            // Content\de\header.json under the web root.
            var language = AppSettings.Language;
            var filePath = Path.Combine(settings.WebRoot, $"Content\\{language}\\{jsonFile}");
            
            if (fileSystem.File.Exists(filePath))
            {
                return GetContentItem(filePath);
            }
            else
            {
                // Falls back to the language-neutral copy, such as Content\header.json.
                filePath = Path.Combine(settings.WebRoot, $"Content\\{jsonFile}");
                return GetContentItem(filePath);
            }
        }

        private Task<ContentItemDto> GetContentItem(string fullPathJsonFile)
        {
            // Reads the whole file and deserializes it with the default Json.NET settings.
            return Task.FromResult(JsonConvert.DeserializeObject<ContentItemDto>(fileSystem.File.ReadAllText(fullPathJsonFile)));
        }

        public Task<ContentItemDto> GetUserGuide()
        {
            return GetTranslatedContentItem("userguide.json");
        }
    }
}
