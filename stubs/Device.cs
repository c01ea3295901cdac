// STAND-IN for the mobile broadband module's card core (a device this machine lacks): the device,
// RAS and GPS objects that Core_CalvalinWirelessDevice hands to the card core. DeviceGcxx is the
// simulated module itself; it reads what a real module and SIM would report from a plain
// key=value settings file (stubs/module.settings, copied beside the assembly), or from the file
// that the environment variable F3507GAPI_MODULE_SETTINGS names.
using System;
using System.Collections.Generic;
using System.IO;

namespace Semc.MobileComputing.Pcsw.Device
{
    public interface IDevice
    {
    }

    public interface IRas
    {
    }

    /// <summary>The simulated module: its settings, read once at construction.</summary>
    public class DeviceGcxx : IDevice
    {
        internal const string SettingsVariable = "F3507GAPI_MODULE_SETTINGS";

        private readonly Dictionary<string, string> settings = new Dictionary<string, string>();

        public DeviceGcxx()
        {
            string path = Environment.GetEnvironmentVariable(SettingsVariable);
            if (String.IsNullOrEmpty(path))
            {
                path = Path.Combine(Path.GetDirectoryName(typeof(DeviceGcxx).Assembly.Location), "module.settings");
            }
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int equals = line.IndexOf('=');
                    if (!line.TrimStart().StartsWith("#") && equals > 0)
                    {
                        settings[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                    }
                }
            }
        }

        internal string Get(string key)
        {
            string value;
            return settings.TryGetValue(key, out value) ? value : "";
        }

        internal int GetInt(string key, int missing)
        {
            int value;
            return Int32.TryParse(Get(key), out value) ? value : missing;
        }

        internal bool GetBool(string key)
        {
            return GetInt(key, 0) != 0;
        }

        /// <summary>The values of key.1, key.2, ... up to the first number missing.</summary>
        internal List<string> GetList(string key)
        {
            List<string> values = new List<string>();
            for (int i = 1; settings.ContainsKey(key + "." + i); i++)
            {
                values.Add(settings[key + "." + i]);
            }
            return values;
        }
    }

    public interface IGpsDevice
    {
    }

    /// <summary>The module's GPS port; whether it exists comes from the module's settings.</summary>
    public class GpsDevice : IGpsDevice
    {
    }

    /// <summary>Dial-up networking (RAS); the card core notes the entries it sets up in its log.</summary>
    public class Ras : IRas
    {
    }
}
