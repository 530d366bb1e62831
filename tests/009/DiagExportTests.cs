using System.IO;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;
using Examples.DriveManager;
using Tests.DriveManagerOnline;
using Xunit;

namespace Tests.DriveManagerUI
{
    /// <summary>Export of a channel's message list from its diagnosis page (009's DMDiagMessageColViewModel).</summary>
    [Collection("Drive base catalogue")]
    public class DiagExportTests
    {
        [Fact]
        public void MessagesLoggedByTheOnlineDriveAreExportedToATextFile()
        {
            WpfShells.EnsureApplication();
            string dir = Path.Combine(Path.GetTempPath(), "dm2diagexport"), file = Path.Combine(dir, "messages.txt");
            File.Delete(Path.Combine(Directory.CreateDirectory(dir).FullName, "messages.txt"));
            using (var online = new Dm2Online(DriveManagerOnlineTests.Data("plant.tsproj"), DriveManagerOnlineTests.Data("esi"), dir))
            {
                Dm2DiagVerb.Log(online, new[] { "diag:4101:0:2:12.5", "diag:8002:1:1:20", "diag:4101:1:2:30" });
                DiagExportVerb.Export(online, file);
            }
            Assert.Equal(new[] { "---------- Error log --------", "Type;Diagnostic Code;Message;", "Alarm;0x4101 @Ch A;Amplifier temperature high;", "Warning;0x8002 @Ch B;Feedback signal lost;", "Alarm;0x4101 @Ch B;Amplifier temperature high;" }, File.ReadAllLines(file));
            Assert.Contains("SaveFileDialog (Text file (*.txt)|*.txt|All files (*.*)|*.*) -> " + file, WpfShells.TakeShown());
        }

        [Fact]
        public void MessageWithResetReactionAndTypeEntriesWithoutTextIsShown()
        {
            WpfShells.EnsureApplication();
            // Entries as a device description gives them without a Text element.
            var vm = new DiagMessageViewModel(new DMDiagMessageType(null) { DiagReset = new EnumInfoType(), DiagReaction = new EnumInfoType(), DiagType = new EnumInfoType() });
            Assert.Equal(new[] { "[Reset]      ", "[Reaction] ", "[DiagType]       " }, vm.Info.Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.None));
            Assert.Null(vm.DiagResetText);
        }
    }
}
