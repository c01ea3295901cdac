/*
 * Checks GetErrorMessage after Open: two known texts, a non-empty text with err 0 for every value
 * of Errors, and for the unknown code 4242 an empty string with err 1010.
 */
using System;
using Xunit;

namespace F3507gAPI.Tests
{
    public class ErrorMessageTests : DeviceTest
    {
        [Fact]
        public void EveryErrorCodeHasItsMessage()
        {
            Open();
            int err = -1;
            Assert.Equal("API has not been opened", Device.GetErrorMessage(1003, ref err));
            Assert.Equal(0, err);
            Assert.Equal("Incorrect password", Device.GetErrorMessage(1209, ref err));
            foreach (int code in Enum.GetValues(typeof(Errors)))
            {
                err = -1;
                // A null message would pass NotEqual against "", so ?? maps it to "" to make it
                // fail as well.
                Assert.NotEqual("", Device.GetErrorMessage(code, ref err) ?? "");
                Assert.Equal(0, err);
            }
            Assert.Equal("", Device.GetErrorMessage(4242, ref err));
            Assert.Equal(1010, err);
        }
    }
}
