// Stand-in of the iiko Front API: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;

namespace Resto.Front.Api
{
    public interface IOperationService
    {
        IReadOnlyList<IOrder> GetOrders();
        void AddOrderExternalData(string key, string value, bool isPublic, IOrder order, ICredentials credentials);
        void DeleteOrderExternalData(string key, IOrder order, ICredentials credentials);
        string TryGetOrderExternalDataByKey(IOrder order, string key);
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        string GetPaymentSystemKey(IPaymentType paymentType);
        ITerminalSettings GetHostTerminalSettings();
        ICredentials AuthenticateByPin(string pin);
        IDisposable AddButtonToOrderEditScreen(string caption, Action<IOrder> callback);
    }

    public interface ITerminalSettings
    {
        CultureInfo UICulture { get; }
    }

    public interface INotificationService
    {
    }

    public interface IPluginIntegrationService
    {
        string GetConfigsDirectoryPath();
    }

    public interface IFrontPlugin : IDisposable
    {
    }

    public static class PluginContext
    {
        public static IOperationService Operations { get; internal set; }
        public static INotificationService Notifications { get; internal set; }
        public static IPluginIntegrationService Integration { get; internal set; }
    }
}
