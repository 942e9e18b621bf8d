/*
 * Drives a keypad window where the user types the amount being paid; any excess over the order's
 * result sum counts as a tip. On construction the load command reads the host UI culture, shows
 * the order sum and builds the keypad buttons. Each button press then edits a text buffer,
 * reparses it and updates Amount, the tip value and TipAmount. Pay is enabled only while Selector
 * judges Amount large enough. Paying records a positive tip through ITipsService and closes the
 * view, while ExactAmount closes the view without recording anything.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;
using Plugin.App.Enums;
using Plugin.App.Extensions;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.ViewModels;
using Clients.NGenius.Models;

namespace Plugin.App.Wpf.ViewModels
{
    public partial class TipsViewModel : ReactiveObject, IRoutableViewModel
    {
        /// <summary>
        /// Host terminal UI culture. It is null until LoadWindow runs, and both parsing and the
        /// choice of decimal separator depend on it.
        /// </summary>
        private CultureInfo _cultureInfo;
        private readonly CompositeDisposable _disposables;
        private readonly ITipsService _tipsService;
        private readonly IOperationService _operationService;
        private readonly ILogger _logger;
        private readonly IOrder _order;
        private readonly NGeniusConfiguration _configuration;

        [Reactive] public partial IObservableCollection<ButtonData> Buttons { get; set; }

        [Reactive] public partial string Amount { get; set; }

        [Reactive] public partial string TipAmount { get; set; }

        [Reactive] public partial string OrderSum { get; set; }

        /// <summary>
        /// Raw keypad text: digits with at most one decimal separator and at most two digits after
        /// it.
        /// </summary>
        private string _inputValue { get; set; }

        /// <summary>
        /// The typed amount minus the order sum, or zero when the typed amount is smaller.
        /// </summary>
        private decimal _tipValue { get; set; }

        public ReactiveCommand<ButtonData, Unit> InsertDataCommand { get; set; }

        public ReactiveCommand<Unit, Unit> ExactAmountCommand { get; set; }

        public ReactiveCommand<Unit, Unit> PayCommand { get; set; }

        private ReactiveCommand<Unit, Unit> _loadWindowCommand { get; set; }

        private IObservable<bool> CanPay { get; }

        public TipsViewModel(
            ILogger logger,
            IScreen screen,
            ITipsService tipsService,
            IOperationService operationService,
            IOrder order,
            BaseConfigurationService<NGeniusConfiguration> configurationService)
        {
            _disposables = new CompositeDisposable();
            // Shows a zero tip before any key is pressed; the interpolation formats 0 as currency
            // in the current culture.
            TipAmount = $"Tip: {0:C}";
            _logger = logger;
            _operationService = operationService;
            HostScreen = screen;

            _order = order;
            _tipsService = tipsService;
            _configuration = configurationService.Get();

            // Created before PayCommand because it is that command's can-execute stream; Selector
            // is re-evaluated each time Amount changes.
            CanPay = this.WhenAnyValue(x => x.Amount, Selector);

            _loadWindowCommand = ReactiveCommand
                .CreateFromObservable(LoadWindow)
                .DisposeWith(_disposables);

            ExactAmountCommand = ReactiveCommand
                .CreateFromObservable(ExactAmount)
                .DisposeWith(_disposables);

            InsertDataCommand = ReactiveCommand
                .CreateFromObservable<ButtonData, Unit>(InsertData)
                .DisposeWith(_disposables);

            PayCommand = ReactiveCommand
                .CreateFromObservable(PayContinue, CanPay)
                .DisposeWith(_disposables);

            // Starts the load command at once without waiting for it; the command sets the culture
            // and the buttons that the other commands rely on.
            Observable.RunAsync(_loadWindowCommand.Execute(), CancellationToken.None);
        }

        /// <summary>
        /// Handles one key press. Clear empties the buffer and digits or the separator edit it;
        /// after any key type, the amount and the tip are recomputed.
        /// </summary>
        private IObservable<Unit> InsertData(ButtonData data)
        {
            return Observable.StartAsync(async () =>
            {
                try
                {
                    if (_configuration.Debug)
                    {
                        _logger.Information($"Insert value: {_inputValue}");
                    }

                    if (data.Type == ButtonType.Clear)
                    {
                        _inputValue = string.Empty;
                    }

                    if (data.Type == ButtonType.Num)
                    {
                        if (!string.IsNullOrEmpty(_inputValue))
                        {
                            // Разделитель уже есть!
                            if (_inputValue.Contains(_cultureInfo.NumberFormat.NumberDecimalSeparator))
                            {
                                // Если символов после разделителя меньше двух то добавить 
                                if (_inputValue.Split(char.Parse(_cultureInfo.NumberFormat.NumberDecimalSeparator))[1].Length < 2)
                                {
                                    // Caps input at two decimals: with a dot separator, '12.3'
                                    // plus '4' gives '12.34', and further digits are ignored.
                                    // Splitting needs a one-character separator, because
                                    // char.Parse throws otherwise and the press is then only
                                    // logged.
                                    _inputValue += data.Content;
                                }
                            }
                            else if (_inputValue.StartsWith("0"))
                            {
                                // Without a separator, text starting with 0 is replaced, so '0'
                                // followed by '7' gives '7' rather than '07'.
                                _inputValue = data.Content;
                            }
                            else
                            {
                                _inputValue += data.Content;
                            }
                        }
                        else
                        {
                            _inputValue += data.Content;
                        }
                    }

                    // The separator inserted is always the culture's own, not the button's ','
                    // content.
                    if (data.Type == ButtonType.Separation)
                    {
                        if (_configuration.Debug)
                        {
                            _logger.Information(
                                $"before add separation char [{_cultureInfo.NumberFormat.NumberDecimalSeparator}] value - {_inputValue}");
                        }

                        // Empty input gets a leading zero, so '' becomes '0,' under a comma
                        // culture. Otherwise the separator is appended only if it is absent, which
                        // keeps at most one in the buffer.
                        if (string.IsNullOrEmpty(_inputValue))
                        {
                            if (!_inputValue.Contains(_cultureInfo.NumberFormat.NumberDecimalSeparator))
                            {
                                _inputValue = $"0{_cultureInfo.NumberFormat.NumberDecimalSeparator}";
                            }
                        }
                        else
                        {
                            if (!_inputValue.Contains(_cultureInfo.NumberFormat.NumberDecimalSeparator))
                            {
                                _inputValue += _cultureInfo.NumberFormat.NumberDecimalSeparator;
                            }
                        }

                        if (_configuration.Debug)
                        {
                            _logger.Information($"after add separation char value - {_inputValue}");
                        }
                    }

                    // Parsed with the same host culture whose separator was inserted above.
                    var amount = _inputValue.ConvertToDecimal(_cultureInfo);
                    Amount = $"{amount:C}";
                    // Only the excess is a tip: with an order sum of 100, typing 120 gives 20 and
                    // typing 90 gives 0.
                    _tipValue = amount >= _order.ResultSum ? amount - _order.ResultSum : 0;
                    TipAmount = $"Tip: {_tipValue:C}";

                    if (_configuration.Debug)
                    {
                        _logger.Information($"\r\n_inputValue: {_inputValue}\r\n" +
                                            $"{nameof(amount)}: {amount}\r\n" +
                                            $"Amount: {Amount}\r\n" +
                                            $"{nameof(_tipValue)}: {_tipValue}\r\n" +
                                            $"TipAmount: {TipAmount}");
                    }
                }
                catch (Exception e)
                {
                    // On a failure, such as a parse error, the error is logged and display values
                    // already set before the failure are kept.
                    _logger?.Error(e, "{e}", e.Message);
                }
            });
        }

        private IObservable<Unit> PayContinue()
        {
            return Observable.StartAsync(async () =>
            {
                _logger.Information("Run method: {0}", nameof(PayContinue));
                try
                {
                    // Only a positive tip is recorded, and the window closes only if AddTipsInfo
                    // reports success; otherwise it stays open. With no tip, the view simply
                    // closes.
                    if (_tipValue > decimal.Zero)
                    {
                        var status = _tipsService.AddTipsInfo(_order.Id, _tipValue.ToDecimal(CultureInfo.CurrentCulture));
                        if (status)
                        {
                            // Close and Cancel both close the view. Dispatcher.Invoke runs the
                            // call on the view's thread, and nothing happens when the host screen
                            // is not an AppRouterScreen.
                            _dispatcher?.Invoke(Cancel);
                        }
                    }
                    else
                    {
                        _dispatcher?.Invoke(Close);
                    }
                }
                catch (Exception e)
                {
                    _logger?.Error(e, "{e}", e.Message);
                }
            });
        }

        private IObservable<Unit> ExactAmount()
        {
            return Observable.StartAsync(async () =>
            {
                // Closes the window without recording a tip.
                _dispatcher?.Invoke(Cancel);
            });
        }

        private IObservable<Unit> LoadWindow()
        {
            return Observable.StartAsync(async () =>
            {
                // Must be set before any key press, since InsertData and Selector read this
                // culture.
                _cultureInfo = _operationService.GetHostTerminalSettings().UICulture;
                OrderSum = $"Order: {_order.ResultSum:C}";
                // Amount starts at the order sum, and WhenAnyValue passes that value to Selector.
                Amount = $"{_order.ResultSum:C}";

                // The buffer starts empty, so the first key press replaces the preset Amount with
                // the typed value.
                _inputValue = string.Empty;

                #region Create Buttons

                // Twelve keys: the digits 1 to 9, the separator, 0 and a clear key; only the clear
                // key has IsClean set.
                Buttons = new ObservableCollectionExtended<ButtonData>()
                {
                    new()
                    {
                        Content = "1",
                        IsClean = false,
                        Type = ButtonType.Num
                    },
                    new()
                    {
                        Content = "2",
                        IsClean = false,
                        Type = ButtonType.Num
                    },
                    new()
                    {
                        Content = "3",
                        IsClean = false,
                        Type = ButtonType.Num
                    },
                    new()
                    {
                        Content = "4",
                        IsClean = false,
                        Type = ButtonType.Num
                    },
                    new()
                    {
                        Content = "5",
                        IsClean = false,
                        Type = ButtonType.Num
                    },
                    new()
                    {
                        Content = "6",
                        IsClean = false,
                        Type = ButtonType.Num
                    },
                    new()
                    {
                        Content = "7",
                        IsClean = false,
                        Type = ButtonType.Num
                    },
                    new()
                    {
                        Content = "8",
                        IsClean = false,
                        Type = ButtonType.Num
                    },
                    new()
                    {
                        Content = "9",
                        IsClean = false,
                        Type = ButtonType.Num
                    },
                    new()
                    {
                        Content = ",",
                        IsClean = false,
                        Type = ButtonType.Separation
                    },
                    new()
                    {
                        Content = "0",
                        IsClean = false,
                        Type = ButtonType.Num
                    },
                    new()
                    {
                        Content = "X",
                        IsClean = true,
                        Type = ButtonType.Clear
                    }
                };

                #endregion

                // Logs each change in whether Pay is allowed.
                PayCommand.CanExecute.Subscribe(b =>
                {
                    _logger.Information($"CanExecuting: {b}");
                });
            });
        }
        
        private bool Selector(string arg)
        {
            // The parsed Amount text is divided by 100 before the comparison; for example, a
            // parsed value of 12500 becomes 125 and enables Pay for an order sum of 125 or less.
            var amount = arg.ToDecimal(_cultureInfo) / 100;

            if (_configuration.Debug)
            {
                _logger.Information($"\r\n" +
                                    $"Value source amount: {arg} \r\n" +
                                    $"Value convert amount: {amount}\r\n" +
                                    $"Value order sum: {_order.ResultSum}");
            }

            // Pay is allowed only when the scaled amount covers the order sum; an equal amount,
            // which leaves no tip, also qualifies.
            return amount >= _order.ResultSum;
        }

        public string UrlPathSegment => "TipsViewModel";

        public IScreen HostScreen { get; set; }

        /// <summary>
        /// Null when the host screen is not an AppRouterScreen, in which case every dispatcher call
        /// is skipped.
        /// </summary>
        private System.Windows.Threading.Dispatcher _dispatcher => (HostScreen as AppRouterScreen)?.View.Dispatcher;

        private void Close() => (HostScreen as AppRouterScreen)?.View.Close();

        /// <summary>
        /// Does the same as Close; PayContinue uses it after a tip is recorded and ExactAmount uses
        /// it for an exact payment.
        /// </summary>
        private void Cancel() => (HostScreen as AppRouterScreen)?.View.Close();
    }
}
