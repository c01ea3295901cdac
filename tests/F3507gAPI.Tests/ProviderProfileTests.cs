/*
 * Tests how ConnectionProfileManager uses operator rows from CsvReader: MNC lengths per MCC, the
 * provider profile chosen for an MCC and MNC, and the current profile chosen when a SIM event
 * arrives. The rows are parsed from arrays in memory, and the second test swaps them in on the
 * running core.
 */
using System.Collections.ObjectModel;
using Xunit;

namespace F3507gAPI.Tests
{
    public class ProviderProfileTests : DeviceTest
    {
        /// <summary>
        /// Wraps the rows in a ReadOnlyCollection for ParseConnectionProfileList.
        /// </summary>
        private static CsvReader Reader(params string[][] rows)
        {
            CsvReader reader = new CsvReader();
            reader.ParseConnectionProfileList(new ReadOnlyCollection<string[]>(rows));
            return reader;
        }

        [Fact]
        public void OperatorRowsGiveProviderProfilesAndMncLengths()
        {
            // A row starting with ';' is skipped; the third field may list several MNCs split by
            // ';'; for MNC 8 two rows match and the one with "1" in the ninth field is chosen; the
            // last row has a shorter layout with the APN in its fourth field.
            CsvReader reader = Reader(new[]
            {
                new[] { ";240", "F", "8", "Commented out", "none", "", "" },
                new[] { "240", "F", "8;6", "Telenor Manual", "manual.telenor.se", "", "", "", "0" },
                new[] { "240", "F", "8", "Telenor", "internet.telenor.se", "u", "p", "", "1", "", "", "PAP;CHAP" },
                new[] { "310", "T", "150;26", "US Carrier", "broadband", "", "" },
                new[] { "262", "01", "D1", "internet.t-d1.de", "", "" },
            });
            ConnectionProfileManager manager = new ConnectionProfileManager(null);
            manager.Reader = reader;

            // MCC 240's rows carry "F" and give length 2, 310's "T" gives 3, and an MCC with no
            // row gives 0.
            Assert.Equal(2, manager.GetMncLengthForMcc(240));
            Assert.Equal(3, manager.GetMncLengthForMcc(310));
            Assert.Equal(0, manager.GetMncLengthForMcc(999));

            ConnectionProfile autoLoaded = manager.PopulateProviderProfile(240, 8);
            Assert.Equal("Telenor", autoLoaded.Name);
            Assert.Equal("u", autoLoaded.UserName);
            // "PAP;CHAP" gives "00110", while a row without protocols gets "00111".
            Assert.Equal("00110", autoLoaded.AuthenticationProtocols);
            Assert.Equal("Telenor Manual", manager.PopulateProviderProfile(240, 6).Name);
            Assert.Equal("00111", manager.PopulateProviderProfile(240, 6).AuthenticationProtocols);
            // Under the three-digit length of MCC 310, the listed "26" matches MNC 260.
            Assert.Equal("US Carrier", manager.PopulateProviderProfile(310, 260).Name);
            Assert.Equal("internet.t-d1.de", manager.PopulateProviderProfile(262, 1).Apn);
            // No row lists MNC 1 for 240, so no profile is returned.
            Assert.Null(manager.PopulateProviderProfile(240, 1));
        }

        [Fact]
        public void SimEventsChooseTheProviderProfileOfTheSimsNetwork()
        {
            OpenReady("sim.imsi=460001234567890", "sim.mnc.length=operator");
            int session = 0;
            Core_CalvalinWirelessDevice core = Core_CalvalinWirelessDevice.GetCalvalinDevice(ref session);
            ConnectionProfileManager manager = core.ConnectionProfileManager;
            int err = -1;
            try
            {
                // MNC 00 is a network code like any other.
                manager.Reader = Reader(new[] { "460", "F", "00", "Network 00", "apn.00", "", "" });
                // Calling the handler directly makes the manager choose from the reader just set;
                // the result is read through the public GetCurrentProfile.
                manager.OnCardSimEvent(this, null);
                Assert.Equal("Network 00", Device.GetCurrentProfile(ref err).profileName);

                // A SIM of a country the list lacks leaves no provider profile of an earlier SIM behind.
                manager.Reader = Reader(new[] { "240", "F", "8", "Telenor", "internet.telenor.se", "", "" });
                manager.OnCardSimEvent(this, null);
                Device.GetCurrentProfile(ref err);
                // The new rows have no 460 entry, so the earlier "Network 00" profile is no longer
                // current and GetCurrentProfile gives 1300.
                Assert.Equal(1300, err);
            }
            finally
            {
                // Closing in finally releases the core even when an assertion fails, before
                // Dispose closes Device.
                core.Close();
            }
        }
    }
}
