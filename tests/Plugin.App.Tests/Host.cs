using System;
using System.IO;
using System.Threading;
using Resto.Front.Api;
using Xunit;

// RxOrderSubject is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.App.Tests
{
    internal static class Host
    {
        public static FrontHost New()
        {
            // A fresh temporary configs directory per host keeps tests from sharing files.
            return new FrontHost(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName);
        }

        // Longer than one OrderService interval of 5 s.
        public static bool Within(Func<bool> condition)
        {
            // False on timeout, so callers assert on the result.
            return SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(8));
        }
    }
}
