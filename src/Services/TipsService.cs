/*
 * Turns a tip for an order into an Add message on RxOrderSubject under the tip payment key, once
 * the host confirms that the order exists. Nothing is written to the order here; whatever
 * subscribes to the subject does that.
 */
using System;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Extensions;
using Serilog;

namespace Plugin.App.Services
{
    public class TipsService : ITipsService
    {
        private readonly IOperationService _operationService;
        private readonly ILogger _logger;

        public TipsService(IOperationService operationService, ILogger logger)
        {
            _operationService = operationService;
            _logger = logger;
        }

        public bool AddTipsInfo(Guid orderId, decimal tips)
        {
            // An unknown order is logged and gives false, and nothing is published.
            if (_operationService.TryGetOrderById(orderId) == null)
            {
                _logger.Error("Order {OrderId} is not found, tips {Tips} are not added", orderId, tips);
                return false;
            }

            // The tip is published as a decimal; the plug-in test expects 550m to end up stored on
            // the order as "550.0".
            RxOrderSubject.ExternalData.OnNext(new OrderExternalData
            {
                OrderId = orderId,
                Key = GeneralConstantsService.PaymentTipKey,
                ExternalData = tips,
                Operation = ExternalDataOperation.Add
            });
            return true;
        }
    }
}
