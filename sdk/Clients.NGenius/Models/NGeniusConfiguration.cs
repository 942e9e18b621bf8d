/*
 * Connection settings read from XML: a host, a port and a debug flag.
 */
namespace Clients.NGenius.Models
{
    public class NGeniusConfiguration
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public bool Debug { get; set; }
    }
}
