/*
 * WPF user control for TipsViewModel whose view model lives in DataContext, so a DataContext of
 * another type reads as null and setting another type through IViewFor throws.
 */
using System.Windows.Controls;
using Plugin.App.Wpf.ViewModels;
using ReactiveUI;

namespace Plugin.App.Wpf.Views
{
    public partial class TipsView : UserControl, IViewFor<TipsViewModel>
    {
        public TipsView()
        {
            InitializeComponent();
        }

        public TipsViewModel ViewModel
        {
            get => DataContext as TipsViewModel;
            set => DataContext = value;
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TipsViewModel)value;
        }
    }
}
