/*
 * Gives the installation a persistent identifier. On construction it reads the id from a file in
 * the logs folder, or creates "Standalone-" plus a new GUID and writes it there. Because the
 * service is a single instance this happens once per process, and DatabaseId is ready as soon as
 * the service is resolved.
 */
using DorriNo.Common.Autofac;
using log4net;
using System;
using System.IO.Abstractions;

namespace DorriNo.StandaloneApp.Backend
{
    [SingleInstance]
    public class ServerIdService
    {
        private readonly IFileSystem fileSystem;
        private readonly ISettings settings;
        private readonly ILog log;

        public ServerIdService(IFileSystem fileSystem, ISettings settings, ILog log)
        {
            this.fileSystem = fileSystem;
            this.settings = settings;
            this.log = log;
            LoadOrCreate();
        }

        public string DatabaseId { get; private set; }

        private void LoadOrCreate()
        {
            // Makes sure the folder exists before the file is checked or written; it has no effect
            // if the folder is already there.
            fileSystem.Directory.CreateDirectory(settings.LogsPath);
            if(fileSystem.File.Exists(GetDatabaseIdFilename()))
            {
                // The file's whole text becomes the id, without trimming.
                DatabaseId = fileSystem.File.ReadAllText(GetDatabaseIdFilename());
            }
            else
            {
                var id = Guid.NewGuid().ToString();
                DatabaseId = "Standalone-" + id;
                log.Info("New Server Id created: " + DatabaseId);
                fileSystem.File.WriteAllText(GetDatabaseIdFilename(), DatabaseId);
            }
        }

        private string GetDatabaseIdFilename()
            => settings.LogsPath + "\\" + settings.GetDatabaseName() + ".id";
    }
}
