// Stand-in of the iiko Front program (the host): an in-memory front that loads a plug-in.
// Sign-in is not rebuilt: AuthenticateByPin gives credentials for the pin it is given.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;

namespace Resto.Front.Api
{
    public class FrontHost : IOperationService, INotificationService, IPluginIntegrationService, ITerminalSettings
    {
        private readonly string _configsDirectory;
        private readonly ConcurrentDictionary<Guid, IOrder> _orders = new ConcurrentDictionary<Guid, IOrder>();
        private readonly List<PaymentType> _paymentTypes = new List<PaymentType>();
        private readonly ConcurrentDictionary<(Guid, string), string> _externalData = new ConcurrentDictionary<(Guid, string), string>();
        private readonly List<string> _buttons = new List<string>();

        public FrontHost(string configsDirectory)
        {
            _configsDirectory = configsDirectory;
        }

        public CultureInfo UICulture { get; set; } = CultureInfo.CurrentCulture;

        public IReadOnlyList<string> Buttons
        {
            get
            {
                lock (_buttons)
                {
                    return _buttons.ToList();
                }
            }
        }

        public IOrder AddOrder(Guid id, int number, decimal resultSum)
        {
            return _orders[id] = new Order(id, number, resultSum);
        }

        public IPaymentType AddPaymentType(string name, string paymentSystemKey)
        {
            var paymentType = new PaymentType(name, paymentSystemKey);
            _paymentTypes.Add(paymentType);
            return paymentType;
        }

        public T Load<T>() where T : IFrontPlugin, new()
        {
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Integration = this;
            return new T();
        }

        public IReadOnlyList<IOrder> GetOrders() => _orders.Values.ToList();

        public void AddOrderExternalData(string key, string value, bool isPublic, IOrder order, ICredentials credentials)
        {
            _externalData[(Known(order, credentials).Id, key)] = value;
        }

        public void DeleteOrderExternalData(string key, IOrder order, ICredentials credentials)
        {
            _externalData.TryRemove((Known(order, credentials).Id, key), out _);
        }

        public string TryGetOrderExternalDataByKey(IOrder order, string key)
        {
            return _externalData.TryGetValue((order.Id, key), out var value) ? value : null;
        }

        public IReadOnlyList<IPaymentType> GetPaymentTypes() => _paymentTypes.ToList();

        public string GetPaymentSystemKey(IPaymentType paymentType) => ((PaymentType)paymentType).PaymentSystemKey;

        public ITerminalSettings GetHostTerminalSettings() => this;

        public ICredentials AuthenticateByPin(string pin) => new Credentials();

        public IDisposable AddButtonToOrderEditScreen(string caption, Action<IOrder> callback)
        {
            lock (_buttons)
            {
                _buttons.Add(caption);
            }

            return new Button(() =>
            {
                lock (_buttons)
                {
                    _buttons.Remove(caption);
                }
            });
        }

        public string GetConfigsDirectoryPath() => _configsDirectory;

        private IOrder Known(IOrder order, ICredentials credentials)
        {
            if (credentials == null)
            {
                throw new UnauthorizedAccessException("No credentials");
            }

            return _orders.ContainsKey(order.Id) ? order : throw new InvalidOperationException($"Order {order.Id} is not found");
        }

        private sealed class Order : IOrder
        {
            public Order(Guid id, int number, decimal resultSum)
            {
                Id = id;
                Number = number;
                ResultSum = resultSum;
            }

            public Guid Id { get; }
            public int Number { get; }
            public decimal ResultSum { get; }
        }

        private sealed class PaymentType : IPaymentType
        {
            public PaymentType(string name, string paymentSystemKey)
            {
                Name = name;
                PaymentSystemKey = paymentSystemKey;
            }

            public string Name { get; }
            public string PaymentSystemKey { get; }
        }

        private sealed class Credentials : ICredentials
        {
        }

        private sealed class Button : IDisposable
        {
            private readonly Action _remove;

            public Button(Action remove) => _remove = remove;

            public void Dispose() => _remove();
        }
    }
}
