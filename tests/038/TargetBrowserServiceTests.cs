using TwinCAT.TargetBrowser.Package.Definition.Service;
using Xunit;

namespace Tests.TargetBrowserService
{
    public class TargetBrowserServiceTests
    {
        [Fact]
        public void SelectionIsSharedAndDoubleClickReachesTheSubscriber()
        {
            ITargetBrowserHostService host = new TwinCAT.TargetBrowser.Package.Definition.Service.TargetBrowserService(null);
            string received = null;
            host.AcquisitionDoubleClicked += (s, e) => received = ((TcTargetBrowserServiceEventArgs)e).XmlSymbolInfo;

            // With nothing selected, the result is an empty string, not null.
            Assert.Equal("", host.GetSelectedSymbols());
            host.SetSelectedSymbols("<Symbols><Symbol>MAIN.a</Symbol></Symbols>");
            Assert.Equal("<Symbols><Symbol>MAIN.a</Symbol></Symbols>", host.GetSelectedSymbols());
            // Raising returns 0 and hands the XML to the subscriber unchanged.
            Assert.Equal(0, host.RaiseAcquisitionDoubleClicked("<Symbol>MAIN.b</Symbol>"));
            Assert.Equal("<Symbol>MAIN.b</Symbol>", received);
        }
    }
}
