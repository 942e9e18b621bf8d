/*
 * Queues requests to add or delete JSON external data on orders and applies them on a timer.
 * Requests published on RxOrderSubject.ExternalData are routed by their operation to a handler
 * that puts them in the add list or the remove list, one per order id. Every five seconds the
 * timer writes the pending adds, then deletes the pending removes, through IOperationService, and
 * drops only the entries that succeed. Both lists are locked on each access because the subject
 * handler and the timer callback share them. GetExternalData reads an order's stored JSON directly
 * and deserializes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using Newtonsoft.Json;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Extensions;
using Serilog;
using Serilog.Core;
using Plugin.App.Enums;
using Plugin.App.Extensions;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Extensions;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Formatting = Newtonsoft.Json.Formatting;

namespace Plugin.App.Services
{
    public class OrderService : IOrderService, IDisposable
    {
        #region Fields

        private readonly IOperationService _operationService;
        private readonly ICredentials _credentials;
        private readonly ILogger _logger;
        /// <summary>
        /// Holds the subject and timer subscriptions so Dispose stops both.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Pending add requests, at most one per order id. Entries stay until they are written
        /// successfully, so failures are retried on the next tick.
        /// </summary>
        private readonly List<OrderExternalData> _orderExternalDataAddList = new List<OrderExternalData>();
        /// <summary>
        /// Pending remove requests, deduplicated by order id in the same way.
        /// </summary>
        private readonly List<OrderExternalData> _orderExternalDataRemoveList = new List<OrderExternalData>();
        /// <summary>
        /// Maps each operation to its queueing handler; an operation missing from the map is
        /// ignored.
        /// </summary>
        private readonly Dictionary<ExternalDataOperation, OperationHandler> _operation;

        #endregion

        public OrderService(
            ILogger logger,
            ICredentials credentials,
            IOperationService operationService,
            INotificationService notificationService)
        {
            _logger = logger;
            _operationService = operationService;
            _credentials = credentials;

            // Every OrderExternalData published on the shared subject is routed through the
            // operation map into one of the two queues.
            RxOrderSubject.ExternalData.Subscribe(OperationExternalDataHandler)
                .DisposeWith(_disposables);

            _operation = new Dictionary<ExternalDataOperation, OperationHandler>()
            {
                {ExternalDataOperation.Add, AddExternalDataHandler},
                {ExternalDataOperation.Remove, RemoveExternalDataHandler},
            };

            // Each tick flushes adds first and removes second, so an add and a remove queued in
            // the same interval are applied in that order.
            Observable.Interval(TimeSpan.FromSeconds(5))
                .Subscribe((_) =>
                {
                    WriteExternalData();
                    RemoveExternalData();
                })
                .DisposeWith(_disposables);
        }

        #region Private methods

        private void WriteExternalData()
        {
            var doneList = new List<OrderExternalData>();
            // The lock covers the whole loop, so new requests wait until the pass finishes.
            lock (_orderExternalDataAddList)
            foreach (var data in _orderExternalDataAddList)
            {
                try
                {
                    // A missing order becomes an exception, so the entry is logged and left queued
                    // for the next pass.
                    var order = _operationService.TryGetOrderById(data.OrderId)
                                ?? throw new ArgumentNullException();

                    // The payload is serialized to indented JSON and stored under the entry's key.
                    _operationService
                        .AddOrderExternalData(data.Key, data.ExternalData.ToJson(Formatting.Indented), false, order,
                            _credentials);

                    _logger.Information("Adding external data to order - №{0} is success", order.Number);
                    doneList.Add(data);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "There was a problem adding external data: {exMessage}", e.Message);
                }
            }

            // Entries that succeeded are removed after the loop, not during it, because a List
            // cannot be changed while it is being enumerated.
            lock (_orderExternalDataAddList)
            if (doneList.Count > 0)
            {
                _orderExternalDataAddList.Remove(doneList);
            }
        }

        private void RemoveExternalData()
        {
            var doneList = new List<OrderExternalData>();
            lock (_orderExternalDataRemoveList)
            foreach (var data in _orderExternalDataRemoveList)
            {
                try
                {
                    // As in WriteExternalData, a missing order leaves the entry queued for a
                    // retry.
                    var order = _operationService.TryGetOrderById(data.OrderId) ?? throw new ArgumentNullException();

                    _operationService.DeleteOrderExternalData(data.Key, order, _credentials);

                    _logger.Information("Remove external data to order - №{0} is success", order.Number);
                    doneList.Add(data);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "There was a problem Removing external data: {exMessage}", e.Message);
                }
            }

            lock (_orderExternalDataRemoveList)
            if (doneList.Count > 0)
            {
                _orderExternalDataRemoveList.Remove(doneList);
            }
        }

        private void OperationExternalDataHandler(OrderExternalData data)
        {
            if (_operation.ContainsKey(data.Operation))
            {
                _operation[data.Operation].Invoke(data);
            }
        }

        private void AddExternalDataHandler(OrderExternalData data)
        {
            lock (_orderExternalDataAddList)
            if (!_orderExternalDataAddList.Any(q => q.OrderId.Equals(data.OrderId)))
            {
                _orderExternalDataAddList.Add(data);
            }
        }

        private void RemoveExternalDataHandler(OrderExternalData data)
        {
            lock (_orderExternalDataRemoveList)
            if (!_orderExternalDataRemoveList.Any(q => q.OrderId.Equals(data.OrderId)))
            {
                _orderExternalDataRemoveList.Add(data);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns default(T) when the order or the key is not found or the JSON does not
        /// deserialize, logging the error instead of throwing.
        /// </summary>
        public T GetExternalData<T>(Guid orderId, string key)
        {
            try
            {
                var order = _operationService.TryGetOrderById(orderId) ?? throw new ArgumentNullException();
                var json = _operationService.TryGetOrderExternalDataByKey(order, key) ??
                           throw new ArgumentNullException();

                _logger.Information("Get external data:\r\n{0}", json);

                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception e)
            {
                _logger?.Error(e, e.Message);
                return default;
            }
        }

        public void Dispose()
        {
            // Stops the subject subscription and the flush timer; entries still queued are not
            // flushed.
            _disposables?.Dispose();
        }

        #endregion

        private delegate void OperationHandler(OrderExternalData data);
    }
}
