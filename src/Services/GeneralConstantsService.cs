using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services
{
    public sealed class GeneralConstantsService : IGeneralConstantsService
    {
        public const int PluginLicense = 21016318;
        public const string PaymentKey = "NGeniusPayment";
        public const string PaymentName = "N-Genius payment type";
        public const string PaymentTipKey = "NGeniusTipPayment";
        public const string PaymentTipName = "N-Genius tip payment type";
        public const string Version = "0.1.1.24";

        public int PluginLicenseModuleId => PluginLicense;

        public string IikoUserPin => "<USER_PIN>";

        public string SentryDsn => "<SENTRY_DSN>";

        public string ElkUrl => "https://elk.example";

        public string ProjectName => "iiko-braleria-ngenius";

        public string ReleaseVersion => Version;

#if DEBUG
        public string ReleaseType => "dev";
#else
        public string ReleaseType => "release";
#endif
    }
}
