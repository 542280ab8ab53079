using Evritra.Voice.Common;
using Evritra.Voice.DataModels.UI;
using Xunit;
using static Evritra.Voice.VoiceViewModel.Tests.Host;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsSetUp()
        {
            Start();
            Assert.True(Has(MainWindowEventType.ShowOOBE));
        }
    }
}
