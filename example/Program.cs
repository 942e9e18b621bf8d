// The host's part: a stand-in iiko Front with two orders and the N-Genius payment types loads the plug-in.
using System;
using System.IO;
using Plugin.App;
using Plugin.App.Services;
using Resto.Front.Api;

// Holds n-genius.log and the configuration files. CreateDirectory makes it if absent.
var configs = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "configs")).FullName;
var front = new FrontHost(configs);
front.AddOrder(Guid.NewGuid(), 1, 120m);
front.AddOrder(Guid.NewGuid(), 2, 45.5m);
front.AddPaymentType(GeneralConstantsService.PaymentName, GeneralConstantsService.PaymentKey);
front.AddPaymentType(GeneralConstantsService.PaymentTipName, GeneralConstantsService.PaymentTipKey);

// Load points PluginContext at this host before it constructs the plug-in. Disposing the plug-in
// removes its Tips button.
using (front.Load<NGeniusPlugin>())
{
    foreach (var button in front.Buttons)
    {
        Console.WriteLine($"Order screen button: {button}");
    }

    Console.WriteLine($"Log: {Path.Combine(configs, "n-genius.log")}");
    Console.WriteLine("Press Enter to stop");
    Console.ReadLine();
}
