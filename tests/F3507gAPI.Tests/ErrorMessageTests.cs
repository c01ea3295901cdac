using System;
using F3507gAPI.Resources;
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
                Assert.NotEqual("", Device.GetErrorMessage(code, ref err) ?? "");
                Assert.Equal(0, err);
            }
            Assert.Equal("", Device.GetErrorMessage(4242, ref err));
            Assert.Equal(1010, err);
        }

        [Fact]
        public void EveryNameOfACodeHasTheMessage()
        {
            // A code with two names prints as either of them.
            foreach (string name in Enum.GetNames(typeof(Errors)))
            {
                string message = ErrorMsgs.ResourceManager.GetString(name);
                Assert.False(String.IsNullOrEmpty(message), name);
                string original = ((Errors)Enum.Parse(typeof(Errors), name)).ToString();
                Assert.Equal(ErrorMsgs.ResourceManager.GetString(original), message);
            }
        }
    }
}
