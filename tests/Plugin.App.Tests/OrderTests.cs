/*
 * Tests the order, tips and payment services against an in-memory FrontHost. Messages are pushed
 * straight into RxOrderSubject; OrderService writes them to the host only later, so the checks
 * poll with Host.Within rather than reading at once.
 */
using System;
using LazyCache;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Models;
using Plugin.App.Services;
using Resto.Front.Api;
using Serilog.Core;
using Xunit;

namespace Plugin.App.Tests
{
    public class OrderTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets a fresh host and directory.
        /// </summary>
        private readonly FrontHost _front = Host.New();

        private OrderService NewOrderService() =>
            new OrderService(Logger.None, _front.AuthenticateByPin("1"), _front, _front);

        private static void Put(Guid orderId, object data, ExternalDataOperation operation = ExternalDataOperation.Add) =>
            RxOrderSubject.ExternalData.OnNext(new OrderExternalData { OrderId = orderId, Key = "key", ExternalData = data, Operation = operation });

        [Fact]
        public void ExternalDataIsWrittenReadAndRemoved()
        {
            var order = _front.AddOrder(Guid.NewGuid(), 1, 10m);
            using (var orderService = NewOrderService())
            {
                Put(order.Id, 12.5m);
                Assert.True(Host.Within(() => _front.TryGetOrderExternalDataByKey(order, "key") != null));
                // Read back as decimal the stored value gives 12.5m again, and a key with nothing
                // stored gives null as string.
                Assert.Equal(12.5m, orderService.GetExternalData<decimal>(order.Id, "key"));
                Assert.Null(orderService.GetExternalData<string>(order.Id, "missing"));

                // Remove needs no data; the key then disappears from the order.
                Put(order.Id, null, ExternalDataOperation.Remove);
                Assert.True(Host.Within(() => _front.TryGetOrderExternalDataByKey(order, "key") == null));
            }
        }

        [Fact]
        public void PendingDataWaitsForItsOrderAndASecondAddIsDropped()
        {
            var known = _front.AddOrder(Guid.NewGuid(), 1, 10m);
            var laterId = Guid.NewGuid();
            using (var orderService = NewOrderService())
            {
                // laterId is not yet in the host, so this value has to wait until the order
                // appears.
                Put(laterId, "later");
                Put(known.Id, "first");
                Put(known.Id, "second");
                Assert.True(Host.Within(() => _front.TryGetOrderExternalDataByKey(known, "key") != null));
                // Two Adds for one order and key: the first is kept and "second" is dropped.
                Assert.Equal("first", orderService.GetExternalData<string>(known.Id, "key"));

                // Once the order exists, the waiting "later" value gets written.
                var later = _front.AddOrder(laterId, 2, 10m);
                Assert.True(Host.Within(() => _front.TryGetOrderExternalDataByKey(later, "key") != null));
            }
        }

        [Fact]
        public void AddTipsInfoPutsTheTipForAKnownOrderOnly()
        {
            var order = _front.AddOrder(Guid.NewGuid(), 1, 10m);
            var tipsService = new TipsService(_front, Logger.None);
            OrderExternalData put = null;
            // Subscribing directly catches what TipsService publishes, with no OrderService
            // running.
            using (RxOrderSubject.ExternalData.Subscribe(data => put = data))
            {
                Assert.False(tipsService.AddTipsInfo(Guid.NewGuid(), 5m));
                Assert.Null(put);

                Assert.True(tipsService.AddTipsInfo(order.Id, 5m));
            }

            Assert.Equal((order.Id, GeneralConstantsService.PaymentTipKey, (object)5m, ExternalDataOperation.Add),
                (put.OrderId, put.Key, put.ExternalData, put.Operation));
        }

        [Fact]
        public void GetPaymentFindsTheTypeByItsKeyAndCachesIt()
        {
            // A type with a null key comes first; the lookup passes over it to the match.
            _front.AddPaymentType("Cash", null);
            var payment = _front.AddPaymentType(GeneralConstantsService.PaymentName, GeneralConstantsService.PaymentKey);
            _front.AddPaymentType(GeneralConstantsService.PaymentTipName, GeneralConstantsService.PaymentTipKey);
            var paymentService = new PaymentService(new CachingService(), _front, Logger.None);

            Assert.Same(payment, paymentService.GetPayment(GeneralConstantsService.PaymentKey));

            // Asked again, the host would give this later match: the cached type is given instead.
            _front.AddPaymentType("Other", GeneralConstantsService.PaymentKey + "2");
            Assert.Same(payment, paymentService.GetPayment(GeneralConstantsService.PaymentKey));
            Assert.Null(paymentService.GetPayment("unknown"));
        }
    }
}
