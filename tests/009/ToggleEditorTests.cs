using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;
using Examples.DriveManager;
using Tests.DriveManagerLib;
using Xunit;

namespace Tests.DriveManagerUI
{
    /// <summary>The two-state parameter button of 009 (DMToggleEditorViewModel, as the probe unit page uses it).</summary>
    [Collection("Drive base catalogue")]
    public class ToggleEditorTests
    {
        [Fact]
        public void ToggleWritesTheValueOfTheOtherState()
        {
            DriveLogic logic = MotorFileVerb.OpenProject(DriveManagerJobTests.Data("project.tsproj"), DriveManagerJobTests.Data("esi"), DriveManagerJobTests.NewFolder());
            DMInverterChannelType channel = logic.DMProj.DriveRefs[0].Data.Inverter.Channels[0];
            TwinCATLogic tcLogic = logic.GetTwinCATLogic(channel);
            // Any writable number does: the maximal motor speed (0x6080) stands in for the probe unit's start command.
            var value = tcLogic.GetOfflineParameterlist().OfType<CoEDataItem>().Single(p => p.Index == 0x6080);
            var para = new ParaViewModelEx();
            Assert.True(value.SetDisplayValue(WhichValue.SetValue, "5", CultureInfo.InvariantCulture, useScalingIfExist: true));
            para.SetParaData(value, channel.ChnId, null);
            // The toggle takes the drive's logic from its page, as on the probe unit page.
            var page = new InverterChnPageViewModel();
            page.Init(logic, channel);
            page.StopDrvStatusChecker();
            var toggle = new DMToggleEditorViewModel(page, para);
            toggle.Init(logic, channel);
            toggle.SetTureStateText(3, "Stop");
            toggle.SetFalseStateText(0, "Start");
            toggle.IsTrueState = true;

            // Pressed (its command's step) in its true state (3, shown as Stop) the button writes the false state's value 0, then downloads it.
            ((Task)typeof(DMToggleEditorViewModel).GetMethod("SetIsTrueState", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(toggle, null)).Wait();
            Assert.Equal(0d, value.TryGetDoubleValueInUnit(WhichValue.SetValue, CultureInfo.InvariantCulture, useScalingIfExist: true));
            WpfShells.TakeShown();
            Dm2Host.CloseProject(logic);
        }
    }
}
