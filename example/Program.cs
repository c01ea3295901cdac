/*
 * Opens the module, retries until it answers, unlocks a PIN-locked SIM with the first command-line
 * argument, switches the radio on and then prints the identity and network details before closing.
 * Each getter reports its error code through ref err, with 0 meaning success. Every wait polls
 * every 100 ms for at most 50 rounds, about 5 seconds, and carries on when that runs out.
 */
using System;
using System.Threading;
using F3507gAPI;

/// <summary>
/// Opens the module, unlocks the SIM with the PIN given on the command line if it asks for one,
/// turns the radio on and prints the module's identity and the network status.
/// </summary>
class Program
{
    static int Main(string[] args)
    {
        CalvalinWirelessDevice device = new CalvalinWirelessDevice();
        int err = device.Open();
        if (err != 0)
        {
            Console.WriteLine("Open failed: " + err);
            return 1;
        }
        // The handler is registered and notifications are started before the waits, so
        // registration changes caused by the later steps are printed as they arrive.
        device.RegisterCallback(EventType.NetworkStatusEvent, new NetworkStatusEventhandler(OnNetworkStatus));
        device.StartNotify(EventType.NetworkStatusEvent);

        // The module reports in shortly after Open.
        string imei = device.GetIMEI(ref err);
        // The loop runs while err is nonzero. If the module still fails after about 5 seconds, the
        // last imei value is printed as it is.
        for (int i = 0; err != 0 && i < 50; i++)
        {
            Thread.Sleep(100);
            imei = device.GetIMEI(ref err);
        }

        // Only LockType.Pin needs the argument. Any other lock state goes straight on to switching
        // the radio on.
        if (device.GetSIMLockState(ref err) == LockType.Pin)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("The SIM asks for its PIN: give it on the command line.");
                device.Close();
                return 1;
            }
            // The result of SIMVerify is not checked. Instead, the loop below polls until the lock
            // state leaves Pin, and the state is then printed.
            device.SIMVerify(0, args[0], "");
            for (int i = 0; device.GetSIMLockState(ref err) == LockType.Pin && i < 50; i++)
            {
                Thread.Sleep(100);
            }
            Console.WriteLine("SIM: " + device.GetSIMLockState(ref err));
        }

        device.SetRadioState(true);
        // Without service after about 5 seconds, the output shows "no service" with err from the
        // later GetNetworkStatus call.
        for (int i = 0; !device.GetNetworkStatus(ref err).hasService && i < 50; i++)
        {
            Thread.Sleep(100);
        }

        Console.WriteLine("IMEI:     " + imei);
        Console.WriteLine("Model:    " + device.GetDeviceType(ref err));
        Console.WriteLine("Firmware: " + device.GetFirmwareVersion(ref err));
        Console.WriteLine("IMSI:     " + device.GetIMSI(ref err));
        NetworkStatus network = device.GetNetworkStatus(ref err);
        Console.WriteLine("Network:  " + (network.hasService
            ? network.OperatorName + " (" + network.networkCode + "), " + network.registration + ", " + network.service
            : "no service (" + err + ")"));
        Console.WriteLine("Signal:   " + device.GetRssiBar(ref err) + " bars");
        device.Close();
        return 0;
    }

    static void OnNetworkStatus(object sender, NetworkStatusEventArgs e)
    {
        // HasService false is printed as "lost", without an operator name.
        Console.WriteLine("Event: network " + (e.HasService ? e.OperatorName + " " + e.Registration : "lost"));
    }
}
