/*
 * Fixed values the plug-in reads: the license module id, the front user's pin, reporting endpoints
 * and release details.
 */
namespace Plugin.Sdk.Interfaces
{
    public interface IGeneralConstantsService
    {
        int PluginLicenseModuleId { get; }

        string IikoUserPin { get; }

        string SentryDsn { get; }

        string ElkUrl { get; }

        string ProjectName { get; }

        string ReleaseVersion { get; }

        string ReleaseType { get; }
    }
}
