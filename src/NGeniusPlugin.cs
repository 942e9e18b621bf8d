/*
 * Built by the host once PluginContext is set. The constructor opens a file log in the configs
 * directory, signs in with the constant pin, builds the services and registers them in Splat's
 * Locator, then adds a Tips button to the order edit screen. Pressing the button opens the tips
 * window on a new thread, where a router screen navigates to a TipsViewModel wired to the
 * registered services. Dispose removes the button and disposes the order service.
 */
using System;
using System.IO;
using System.Threading;
using Clients.NGenius.Models;
using LazyCache;
using Plugin.App.Interfaces;
using Plugin.App.Services;
using Plugin.App.Wpf.ViewModels;
using Plugin.App.Wpf.Views;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;
using Splat;
using ILogger = Serilog.ILogger;

namespace Plugin.App
{
    public sealed class NGeniusPlugin : IFrontPlugin
    {
        private readonly ILogger _logger;
        private readonly OrderService _orderService;
        private readonly IDisposable _tipsButton;

        public NGeniusPlugin()
        {
            var constants = new GeneralConstantsService();
            var operations = PluginContext.Operations;
            _logger = new LoggerConfiguration()
                .WriteTo.File(Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), "n-genius.log"))
                .CreateLogger();
            _logger.Information("{ProjectName} {ReleaseVersion} {ReleaseType} started",
                constants.ProjectName, constants.ReleaseVersion, constants.ReleaseType);

            // One cache is shared by the configuration and payment services.
            var cache = new CachingService();
            var credentials = operations.AuthenticateByPin(constants.IikoUserPin);
            _orderService = new OrderService(_logger, credentials, operations, PluginContext.Notifications);

            // Registered under the base type, which is the type ShowTipsWindow asks for.
            Locator.CurrentMutable.RegisterConstant<BaseConfigurationService<NGeniusConfiguration>>(
                new NGeniusConfigurationService(PluginContext.Integration, cache, _logger));
            Locator.CurrentMutable.RegisterConstant<IOrderService>(_orderService);
            Locator.CurrentMutable.RegisterConstant<IPaymentService>(new PaymentService(cache, operations, _logger));
            Locator.CurrentMutable.RegisterConstant<ITipsService>(new TipsService(operations, _logger));

            _tipsButton = operations.AddButtonToOrderEditScreen("Tips", ShowTips);
        }

        // A WPF window needs an STA thread of its own.
        private void ShowTips(IOrder order)
        {
            var thread = new Thread(() => ShowTipsWindow(order));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        private void ShowTipsWindow(IOrder order)
        {
            var screen = new AppRouterScreen(new ResourceService());
            // The view must be registered before navigating, because the screen's subscription
            // resolves the view for the new view model through Splat's locator.
            Locator.CurrentMutable.Register(() => new TipsView(), typeof(IViewFor<TipsViewModel>));
            screen.Router.Navigate.Execute(new TipsViewModel(
                _logger,
                screen,
                Locator.Current.GetService<ITipsService>(),
                PluginContext.Operations,
                order,
                Locator.Current.GetService<BaseConfigurationService<NGeniusConfiguration>>())).Subscribe();
            // ShowDialog blocks this STA thread until the window closes.
            screen.View.ShowDialog();
        }

        public void Dispose()
        {
            _tipsButton.Dispose();
            _orderService.Dispose();
        }
    }
}
