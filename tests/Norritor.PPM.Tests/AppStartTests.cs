using Xunit;

namespace Norritor.PPM.Tests
{
    // J01-J05: the app starts on the device and runs its first screens against the server stand-in.
    [Collection("AppSession")]
    public class AppStartTests
    {
        [Fact]
        public void FreshStartRoutesToCountrySelectionWithTheServersCountries()
        {
            using (var app = new AppTestHost())
            {
                var screen = app.Run("screen");
                Assert.Contains("activity: SelectCountryActivity", screen);
                Assert.Contains("\"North America\"", screen);
                Assert.Contains("\"France\"", screen);
            }
        }
    }
}
