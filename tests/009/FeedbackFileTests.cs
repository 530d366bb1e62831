using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;
using Examples.DriveManager;
using Tests.DriveManagerLib;
using Xunit;

namespace Tests.DriveManagerUI
{
    /// <summary>Feedback file export and import of 009's feedback selection dialog (SelectFeedbackViewModel) over the WPF stand-ins of stubs/.</summary>
    [Collection("Drive base catalogue")]
    public class FeedbackFileTests
    {
        [Fact]
        public void ManualFeedbackIsExportedAndImportedIntoAnotherDrive()
        {
            string dir = DriveManagerJobTests.NewFolder(), file = Path.Combine(dir, "feedback.dmfeedback");
            DriveLogic logic = MotorFileVerb.OpenProject(DriveManagerJobTests.Data("project.tsproj"), DriveManagerJobTests.Data("esi"), dir);
            DMInverterChannelType source = logic.DMProj.DriveRefs[0].Data.Inverter.Channels[0], target = logic.DMProj.DriveRefs[1].Data.Inverter.Channels[0];
            var rows = new Dictionary<string, string> { { "Vendor", "Acme" }, { "OrderCode", "ENC-1024" }, { "PowerManagement_PowerSupply", "3" },
                { "RelativePositonData_ResolutionPerRotation", "1024" }, { "MaxContinousOperationSpeed", "628.32" }, { "PowerManagement_DelayTimeAfterPowerUp", "0.5" } };

            DMFeedbackType exported = FeedbackFileVerb.Export(logic, source, "PowerStageEncoder", rows, file);
            DMFeedbackType imported = FeedbackFileVerb.Import(logic, target, "PowerStageEncoder", file);
            WpfShells.TakeShown();

            Assert.NotNull(exported);
            Assert.Same(imported, target.Block[0].Feedback.Single(f => f?.FeedbackUse == FeedbackTypeFeedbackUse.Commutation));
            Assert.NotSame(exported, imported);
            Assert.Equal(RelativePositionInterfaceType.PowerStageEncoder, imported.DatabaseType.RelativePosInterface);
            Assert.Equal(FeedbackFileVerb.Describe(exported), FeedbackFileVerb.Describe(imported));
            // The form's values under the data sheet's names, as the feedback model reads them.
            Assert.Equal(1024, imported.FeedbackDatabaseModel.RelativePositionData.ResolutionPerRotation.ValueInSI, 6);
            Assert.Equal(0.5, imported.FeedbackDatabaseModel.PowerManagement.DelayTimeAfterPowerUp.ValueInSI, 6);
            Assert.Equal(FeedbackPowerSupplyType.Item35Vwithoutsense, imported.FeedbackDatabaseModel.PowerManagement.PowerSupply);
        }
    

        [Fact]
        public void OnlyDigitalListLeavesOutABiSSFeedbackWithoutItsModel()
        {
            DriveLogic logic = MotorFileVerb.OpenProject(DriveManagerJobTests.Data("project.tsproj"), DriveManagerJobTests.Data("esi"), DriveManagerJobTests.NewFolder());
            DMInverterChannelType channel = logic.DMProj.DriveRefs[0].Data.Inverter.Channels[0];
            Assert.NotNull(FeedbackPoolExtra.Instance.LookupFromOrderCode("FB-RES-2P"));
            // A sheet come after the models were made: its BiSS C feedback has no model, so no known clock speed.
            var sheet = new FeedbacksDataSheet { Feedbacks = new[] { new FeedbackType { OrderCode = "FB-BISS-NEW", GroupType = "BiSS", VendorName = "Privalix", IsRotary = true, AbsolutePosInterface = AbsolutePositionInterfaceType.Item5BiSSC } } };
            FeedbacksPool.Instance.DataSheetList.Add(sheet);
            try
            {
                var absolute = new Dictionary<KindType, List<AbsolutePositionInterfaceType>> { { KindType.Item0Rotatory, new List<AbsolutePositionInterfaceType> { AbsolutePositionInterfaceType.Item5BiSSC, AbsolutePositionInterfaceType.Item8Resolver } } };
                var vm = new SelectFeedbackViewModel(logic, channel, null, absolute, new Dictionary<KindType, List<RelativePositionInterfaceType>>(), FeedbackTypeFeedbackUse.Commutation, true);
                Assert.Equal(new[] { "FB-RES-2P" }, vm.FeedbackGroups.SelectMany(v => v.Children).SelectMany(g => g.Children).Cast<FeedbackTreeViewModel>().Select(f => f.Feedback.OrderCode));
            }
            finally
            {
                FeedbacksPool.Instance.DataSheetList.Remove(sheet);
            }
        }

        [Fact]
        public void ShowAllListTakesANullInterfaceListAsNoneOffered()
        {
            DriveLogic logic = MotorFileVerb.OpenProject(DriveManagerJobTests.Data("project.tsproj"), DriveManagerJobTests.Data("esi"), DriveManagerJobTests.NewFolder());
            var absolute = new Dictionary<KindType, List<AbsolutePositionInterfaceType>> { { KindType.Item0Rotatory, null } };
            var relative = new Dictionary<KindType, List<RelativePositionInterfaceType>> { { KindType.Item0Rotatory, null } };
            var vm = new SelectFeedbackViewModel(logic, logic.DMProj.DriveRefs[0].Data.Inverter.Channels[0], null, absolute, relative, FeedbackTypeFeedbackUse.Commutation, false);
            Assert.Empty(vm.FeedbackGroups);
        }
    }
}
