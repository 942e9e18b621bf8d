/*
 * Checks where NGeniusConfigurationService takes its settings from: n-genius_config.xml, then
 * base.n-genius_config.xml, then defaults of localhost, port 8085 and no debug. Each test gets its
 * own temporary configs directory from Host.New.
 */
using System.IO;
using LazyCache;
using Plugin.App.Services;
using Serilog.Core;
using Xunit;

namespace Plugin.App.Tests
{
    public class ConfigurationTests
    {
        private static string Xml(string host, int port) =>
            $"<NGeniusConfiguration><Host>{host}</Host><Port>{port}</Port><Debug>true</Debug></NGeniusConfiguration>";

        [Fact]
        public void GetReadsTheConfigFile()
        {
            var front = Host.New();
            File.WriteAllText(Path.Combine(front.GetConfigsDirectoryPath(), "n-genius_config.xml"), Xml("127.0.0.1", 9000));

            // With a null cache, every Get reads the files again, so the next test sees each file
            // change.
            var configuration = new NGeniusConfigurationService(front, null, Logger.None).Get();

            Assert.Equal(("127.0.0.1", 9000, true), (configuration.Host, configuration.Port, configuration.Debug));
        }

        [Fact]
        public void GetFallsBackFromTheUserFileToTheBaseFileToTheDefaults()
        {
            var front = Host.New();
            var directory = front.GetConfigsDirectoryPath();
            var service = new NGeniusConfigurationService(front, null, Logger.None);
            var defaults = service.Get();
            Assert.Equal(("localhost", 8085, false), (defaults.Host, defaults.Port, defaults.Debug));

            File.WriteAllText(Path.Combine(directory, "base.n-genius_config.xml"), Xml("base", 1));
            Assert.Equal("base", service.Get().Host);

            File.WriteAllText(Path.Combine(directory, "n-genius_config.xml"), Xml("user", 2));
            Assert.Equal("user", service.Get().Host);

            // Broken XML in the user file is logged and skipped, so the base file wins again.
            File.WriteAllText(Path.Combine(directory, "n-genius_config.xml"), "<NGeniusConfiguration><Port>x");
            Assert.Equal("base", service.Get().Host);

            // With a cache, the first answer is kept, so deleting the base file afterwards still
            // gives "base".
            var cached = new NGeniusConfigurationService(front, new CachingService(), Logger.None);
            Assert.Equal("base", cached.Get().Host);
            File.Delete(Path.Combine(directory, "base.n-genius_config.xml"));
            Assert.Equal("base", cached.Get().Host);
        }
    }
}
