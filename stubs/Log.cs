// STAND-IN for the mobile broadband module's card core (a device this machine lacks): the card
// library's log. It keeps the lines of the levels set by SetLogLevel and writes them to a file.
using System;
using System.Collections.Generic;
using System.IO;

namespace Semc.MobileComputing.Pcsw.Card
{
    public class Log
    {
        private static readonly Log theLog = new Log();
        private static bool saveToFileSupported;

        private readonly List<string> lines = new List<string>();
        private LogLevels levels = LogLevels.None;

        public static Log TheLog()
        {
            return theLog;
        }

        public static void SaveToFileSupported(bool supported)
        {
            saveToFileSupported = supported;
        }

        internal void SetLevels(LogLevels newLevels)
        {
            lock (lines) { levels = newLevels; }
        }

        internal void Add(LogLevels level, string text)
        {
            lock (lines)
            {
                if ((levels & level) != 0)
                {
                    lines.Add(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
                }
            }
        }

        /// <summary>Writes the kept lines to fileName; false when saving is off or the file cannot be written.</summary>
        public bool SaveLog(string fileName)
        {
            if (!saveToFileSupported)
            {
                return false;
            }
            try
            {
                lock (lines) { File.WriteAllLines(fileName, lines.ToArray()); }
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                return false;
            }
        }
    }
}
