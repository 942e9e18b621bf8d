/*
 * Resolves a host payment type by its payment-system key and caches the result per key through
 * LazyCache.
 */
using System;
using LazyCache;
using Plugin.Sdk.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using Serilog;
using System.Linq;

namespace Plugin.App.Services
{
    public class PaymentService : Interfaces.IPaymentService
    {
        private readonly IAppCache _cache;
        private readonly IOperationService _operationService;
        private readonly ILogger _logger;

        public PaymentService(
            IAppCache cache,
            IOperationService operationService,
            ILogger logger)
        {
            _cache = cache;
            _operationService = operationService;
            _logger = logger;
        }

        public IPaymentType GetPayment(string paymentKey)
        {
            // The factory runs only on a cache miss for this key. It scans every payment type and
            // keeps the last one whose system key matches paymentKey via ToContains.
            return _cache.GetOrAdd(paymentKey, (cacheEntity) =>
            {
                IPaymentType payment = null;
                _operationService.GetPaymentTypes().ToList().ForEach(q =>
                {
                    var external = _operationService.GetPaymentSystemKey(q);
                    if (external.ToContains(paymentKey))
                    {
                        // The one-day sliding expiration is set only when a match is found; with
                        // no match, null is cached and the entry's options are left unchanged.
                        cacheEntity.SlidingExpiration = TimeSpan.FromDays(1);
                        payment = q;
                    }
                });
                _logger.Information("Add payment type [" + payment?.Name + "] to cache");

                return payment;
            });
        }
    }
}
