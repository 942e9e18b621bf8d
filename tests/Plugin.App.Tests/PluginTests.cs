/*
 * Loads the plug-in into a FrontHost and follows the whole path: the Tips button appears, a tip
 * goes through the registered ITipsService onto the order as "550.0", and disposing the plug-in
 * removes the button.
 */
using System;
using Plugin.App.Interfaces;
using Plugin.App.Services;
using Splat;
using Xunit;

namespace Plugin.App.Tests
{
    public class PluginTests
    {
        [Fact]
        public void LoadedPluginRegistersTheTipsButtonAndPutsATipOnTheOrder()
        {
            var front = Host.New();
            var order = front.AddOrder(Guid.NewGuid(), 1, 10m);

            using (front.Load<NGeniusPlugin>())
            {
                Assert.Equal(new[] { "Tips" }, front.Buttons);
                Assert.True(Locator.Current.GetService<ITipsService>().AddTipsInfo(order.Id, 550m));
                Assert.True(Host.Within(() => front.TryGetOrderExternalDataByKey(order, GeneralConstantsService.PaymentTipKey) == "550.0"));
            }

            Assert.Empty(front.Buttons);
        }
    }
}
