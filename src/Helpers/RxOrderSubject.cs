/*
 * Process-wide channel carrying order external-data messages from publishers such as TipsService.
 */
using System.Reactive.Subjects;
using Plugin.App.Models;

namespace Plugin.App.Helpers
{
    public static class RxOrderSubject
    {
        public static readonly Subject<OrderExternalData> ExternalData = new Subject<OrderExternalData>();
    }
}
