/*
 * Shows ReactiveUI navigation in a single WPF window that sizes to its content and opens centred
 * on screen. Each change of the router's current view model resolves the view registered for it,
 * gives it the view model and puts it in the window, which is themed from the resource service.
 */
using System;
using System.Windows;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.ViewModels
{
    public class AppRouterScreen : IScreen
    {
        public AppRouterScreen(ResourceService resourceService)
        {
            View = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            View.Resources.MergedDictionaries.Add(resourceService.Theme);

            Router.CurrentViewModel.Subscribe(viewModel =>
            {
                var view = ViewLocator.Current.ResolveView(viewModel);
                // With no view registered for the view model, the window content becomes null.
                if (view != null)
                {
                    view.ViewModel = viewModel;
                }

                View.Content = view;
            });
        }

        public RoutingState Router { get; } = new RoutingState();

        public Window View { get; }
    }
}
