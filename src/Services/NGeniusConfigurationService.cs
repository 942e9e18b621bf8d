/*
 * Supplies the N-Genius configuration through the shared base configuration service, with its own
 * base and user XML file names and a fallback configuration.
 */
using LazyCache;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;
using Clients.NGenius.Models;

namespace Plugin.App.Services
{
    public class NGeniusConfigurationService : BaseConfigurationService<NGeniusConfiguration>
    {
        protected override string BaseConfigFileName => "base.n-genius_config.xml";
        protected override string ConfigFileName => "n-genius_config.xml";

        public NGeniusConfigurationService(IPluginIntegrationService integrationService, IAppCache? appCache, ILogger logger) : base(integrationService, appCache, logger)
        {
        }

        /// <summary>
        /// Fallback values handed to the base service: a client on localhost, port 8085.
        /// </summary>
        protected override NGeniusConfiguration GetDefaultConfig()
        {
            return new NGeniusConfiguration
            {
                Host = "localhost",
                Port = 8085
            };
        }
    }
}
