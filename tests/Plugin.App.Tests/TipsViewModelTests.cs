/*
 * Drives TipsViewModel through its keypad with the host culture set to ru-RU, where the comma
 * separates decimals, and checks the shown amounts and when paying is allowed; the last test
 * covers the two number helpers.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Plugin.App.Extensions;
using Plugin.App.Services;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Extensions;
using Serilog.Core;
using Xunit;

namespace Plugin.App.Tests
{
    public class TipsViewModelTests
    {
        private static readonly CultureInfo Russian = CultureInfo.GetCultureInfo("ru-RU");
        private readonly TipsViewModel _viewModel;

        public TipsViewModelTests()
        {
            var front = Host.New();
            front.UICulture = Russian;
            var order = front.AddOrder(Guid.NewGuid(), 1, 10m);
            _viewModel = new TipsViewModel(Logger.None, null, new TipsService(front, Logger.None), front, order,
                new NGeniusConfigurationService(front, null, Logger.None));
            // Buttons can still be null just after construction, hence the wait.
            Assert.True(SpinWait.SpinUntil(() => _viewModel.Buttons != null, TimeSpan.FromSeconds(5)));
        }

        private void Press(params string[] keys)
        {
            foreach (var key in keys)
            {
                _viewModel.InsertDataCommand.Execute(_viewModel.Buttons.Single(b => b.Content == key)).Wait();
            }
        }

        private bool CanPay => _viewModel.PayCommand.CanExecute.FirstAsync().Wait();

        [Fact]
        public void KeysBuildTheAmountAndTheTip()
        {
            // The final 1 after two decimals is ignored, so the amount is 15.50, and the tip is
            // 15.50 less the order's 10, which is 5.50.
            Press("1", "5", ",", "5", "0", "1");

            Assert.Equal($"{15.50m:C}", _viewModel.Amount);
            Assert.Equal($"Tip: {5.50m:C}", _viewModel.TipAmount);
        }

        [Fact]
        public void KeyRules()
        {
            Press("X", ",");
            Assert.Equal($"{0m:C}", _viewModel.Amount);
            Press("5");
            Assert.Equal($"{0.5m:C}", _viewModel.Amount);

            // After clear, a leading 0 is dropped: 0 then 7 gives 7, below the order's 10, so
            // paying is not allowed.
            Press("X", "0", "7");
            Assert.Equal($"{7m:C}", _viewModel.Amount);
            Assert.False(CanPay);

            Press("X", "1", "0");
            // 10 equals the order sum and is allowed; 105 is allowed too.
            Assert.True(CanPay);
            Press("5");
            Assert.True(CanPay);
        }

        [Fact]
        public void NumberHelpers()
        {
            Assert.Equal(1250m, "$12.50".ToDecimal(CultureInfo.InvariantCulture));
            // Null becomes empty text and gives 0, as does text with no digits.
            Assert.Equal(0m, ((object)null).ToDecimal(null));
            Assert.Equal(0m, "no digits".ToDecimal(null));

            Assert.Equal(12.5m, "12,5".ConvertToDecimal(Russian));
            Assert.Equal(0m, "".ConvertToDecimal(Russian));
            Assert.Equal(0m, "0,".ConvertToDecimal(Russian));
        }
    }
}
