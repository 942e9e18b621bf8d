/*
 * Loads a typed configuration from XML files in the host's configs directory. The specific file is
 * tried first, then the base file, and if neither gives an object, the subclass's defaults. A
 * missing file gives null without logging; a file that fails to deserialize is logged and also
 * gives null, so the next source is tried. With a cache, the first result is stored under the
 * type's full name and later Gets return it while it stays cached, without rereading the files;
 * with no cache, every Get reads the disk again.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using LazyCache;
using Resto.Front.Api;
using Serilog;

namespace Plugin.Sdk.Services
{
    public abstract class BaseConfigurationService<T> where T : class
    {
        private readonly IPluginIntegrationService _integrationService;
        private readonly IAppCache? _appCache;
        private readonly ILogger _logger;

        protected abstract string BaseConfigFileName { get; }
        protected abstract string ConfigFileName { get; }

        protected BaseConfigurationService(IPluginIntegrationService integrationService, IAppCache? appCache, ILogger logger)
        {
            _integrationService = integrationService;
            _appCache = appCache;
            _logger = logger;
        }

        protected abstract T GetDefaultConfig();

        public T Get()
        {
            return _appCache == null ? Load() : _appCache.GetOrAdd(typeof(T).FullName, Load);
        }

        private T Load()
        {
            var directory = _integrationService.GetConfigsDirectoryPath();
            return Read(Path.Combine(directory, ConfigFileName))
                   ?? Read(Path.Combine(directory, BaseConfigFileName))
                   ?? GetDefaultConfig();
        }

        private T? Read(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                using (var stream = File.OpenRead(path))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Cannot read configuration {Path}", path);
                return null;
            }
        }
    }
}
