using System.IO;
using System.Linq;
using Xunit;

namespace F3507gAPI.Tests
{
    /// <summary>
    /// Checks that EnableLogging keeps the API's lines, DisableLogging stops adding new ones, and
    /// WriteLogToFile returns 1011 for a path it cannot write.
    /// </summary>
    public class LogTests : DeviceTest
    {
        private static int Count(string file, string text)
        {
            return File.ReadAllLines(file).Count(line => line.Contains(text));
        }

        [Fact]
        public void LoggingKeepsTheApisLinesWhileEnabled()
        {
            OpenReady();
            string enabled = Path.Combine(Folder, "enabled.log");
            string disabled = Path.Combine(Folder, "disabled.log");
            int err = -1;
            Assert.Equal(0, Device.EnableLogging());
            Device.GetIMEI(ref err);
            Assert.Equal(0, Device.WriteLogToFile(enabled));
            Assert.Contains("API    IMEI: 354112030123456", File.ReadAllText(enabled));

            Assert.Equal(0, Device.DisableLogging());
            Device.GetIMEI(ref err);
            Assert.Equal(0, Device.WriteLogToFile(disabled));
            // Earlier lines stay after logging is disabled, so the second file holds the same
            // number of GetIMEI lines as the first rather than one more.
            Assert.Equal(Count(enabled, "API GetIMEI()"), Count(disabled, "API GetIMEI()"));

            // The folder does not exist, so writing fails and the call returns 1011.
            Assert.Equal(1011, Device.WriteLogToFile(Path.Combine(Folder, "no such folder", "x.log")));
        }
    }
}
