using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using Examples.DriveManager;
using Xunit;

namespace Tests.DriveManagerLib
{
    /// <summary>
    /// Offline axis configuration: a drive's logic made from its tree item without ADS over
    /// the example's device description, configured through the automation helper as the example's
    /// verb axis does.
    /// </summary>
    [Collection("Drive base catalogue")]
    public class OfflineAxisTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the catalogue and the registry are seeded
        /// before each one. The shared collection keeps these tests from running in parallel with
        /// other tests that use the same catalogue.
        /// </summary>
        public OfflineAxisTests()
        {
            Catalogue.Use(true);
            RegistryVerb.EnsureSeeded();
        }

        /// <summary>
        /// Values are compared as 4-byte singles in the machine's byte order, so Hex(1) is
        /// "0000803F" on little-endian hardware. Int arguments such as 400 are widened to float
        /// first.
        /// </summary>
        private static string Hex(float value) => BitConverter.ToString(BitConverter.GetBytes(value)).Replace("-", "");

        /// <summary>
        /// Index and subindex are parsed from their hex or decimal strings. SingleOrDefault gives
        /// null when no command matches and throws when two do, so a duplicated command fails the
        /// test.
        /// </summary>
        private static string Command(Startuplist startup, int index, int subIndex) =>
            startup.CoEInitCmdList.Where(c => c.Index.ParseHexDecStringToInt() == index && c.SubIndex.ParseHexDecStringToInt() == subIndex)
                .Select(c => BitConverter.ToString(c.Data.Value).Replace("-", "")).SingleOrDefault();

        [Fact]
        public void AX8000AxisTakesMainsResistorMotorFeedbackAndNcParametersAndResetsTheMotor()
        {
            string dir = DriveManagerJobTests.NewFolder(), tsproj = DriveManagerJobTests.Data("project.tsproj");
            var host = new Dm2Host();
            host.UseDescriptions(DriveManagerJobTests.Data("esi"), dir);
            var logic = host.OpenProject(tsproj, dir);
            var drvRef = logic.DMProj.DriveRefs[0];
            var channel = drvRef.Data.Inverter.Channels[0];
            TwinCATLogic tcLogic = host.Offline(logic, tsproj, drvRef.Data);
            var drive = new TcDM2ItemAutomationInterfaceHelper(logic, drvRef, drvRef.Data);
            var axis = new TcDM2ItemAutomationInterfaceHelper(logic, drvRef, channel);

            // 0 is the success code. The failing calls below return 518 and 257 instead of
            // throwing.
            Assert.Equal(0, drive.SetPowerSettings(400, 4));
            Startuplist supply = logic.GetTwinCATLogic(drvRef.Data).Startuplist;
            Assert.Equal(Hex(400), Command(supply, 0x8000, 6));
            Assert.Equal(Hex(0), Command(supply, 0x8000, 4));
            Assert.Equal(Hex(848), Command(supply, 0x8000, 1));

            // The external brake resistor (47 ohm) joins the drive's start-up list beside the mains commands.
            Assert.Equal(0, drive.LoadAndEnableExternalBrakeResistor("AX2090-BW65-0300", 1));
            // Read again after the resistor load, so the assertion sees the list as it stands now.
            supply = logic.GetTwinCATLogic(drvRef.Data).Startuplist;
            // 400 still at 0x8000:6 shows that the resistor load keeps the mains command.
            Assert.Equal(new[] { Hex(47), Hex(1), Hex(400) }, new[] { Command(supply, 0x8000, 11), Command(supply, 0x8000, 14), Command(supply, 0x8000, 6) });

            Assert.Equal(0, axis.LoadMotor(tcLogic, "AM8031-0D00-0000", 0, null, 0, 0));
            Assert.Equal("AM8031-0D00-0000", channel.Block[0].Motor.DatabaseType.OrderCode);
            // The count pins the whole motor set: one parameter command more or fewer breaks it.
            Assert.Equal(21, tcLogic.Startuplist.CoEInitCmdList.Count);
            Assert.Equal(Hex(2.5f), Command(tcLogic.Startuplist, 0x6075, 0));
            Assert.Equal(Hex(6000), Command(tcLogic.Startuplist, 0x32C0, 12));
            Assert.Equal(Hex(0.008f), Command(tcLogic.Startuplist, 0x3140, 2));
            // An order code missing from the catalogue gives 518 rather than an exception.
            Assert.Equal(518, axis.LoadMotor(tcLogic, "AM9999-0000-0000", 0, null, 0, 0));

            Assert.Equal(0, axis.LoadMotorFeedback(tcLogic, "FB-RES-2P"));
            Assert.Equal("#x59D9", tcLogic.SlotsManager.Slots[55].SelectedModule.Type.ModuleIdent);
            Assert.Equal(257, axis.LoadMotorFeedback(tcLogic, "FB-NONE"));

            // NC parameters of the linked axis from a feed constant of 10 mm per motor turn.
            Assert.Equal(0, axis.SetNcParameters(10, "mm", 0.1));
            var axisDef = XElement.Parse(logic.GetTcSysManager(tsproj).LookupTreeItem(channel.TcLink.NcItemPathName.Value).ProduceXml()).Element("NcAxisDef");
            // 10 mm per turn over 2^32 = 4294967296 increments per turn is about 2.33e-9 mm per
            // increment, checked to 15 decimals.
            Assert.Equal(10 / 4294967296.0, (double)axisDef.Element("Encoder").Element("EncParam").Element("ScaleFactor"), 15);
            // 7108 rpm, the motor's thermal corner speed at 400 V, times 10 mm per turn.
            Assert.Equal(1184.738, (double)axisDef.Element("AxisParam").Element("Velo").Element("Maximum"));

            DMPdoType inputs = tcLogic.ProcessData.PdoGroups[3].AllPdos.Single();
            // The PDO index comes first, then its entries in mapping order.
            Assert.Equal(new[] { "#x1a00", "#x6041", "#x6064" }, new[] { inputs.Pdo.Index.Value }.Concat(inputs.Pdo.Entry.Select(e => e.Index.Value)));

            // After the reset only one command remains and the motor's database entry is gone. The
            // ?. lets the last check pass also when Motor itself is null.
            Assert.Equal(0, axis.ResetMotor(tcLogic, 0, false));
            // The index is formatted as four hex digits, but the subindex is used as stored, so
            // "5" is its raw string.
            Assert.Equal("10F3:5", string.Join(",", tcLogic.Startuplist.CoEInitCmdList.Select(c => c.Index.ParseHexDecStringToInt().ToString("X4") + ":" + c.SubIndex)));
            Assert.Null(channel.Block[0].Motor?.DatabaseType);
        }

        [Fact]
        public void AX8000AxisScalingIsBuiltWhenTheSecondFeedbackHasNoDataSheet()
        {
            string dir = DriveManagerJobTests.NewFolder(), tsproj = DriveManagerJobTests.Data("project.tsproj");
            var host = new Dm2Host();
            host.UseDescriptions(DriveManagerJobTests.Data("esi"), dir);
            var logic = host.OpenProject(tsproj, dir);
            var drvRef = logic.DMProj.DriveRefs[0];
            var channel = drvRef.Data.Inverter.Channels[0];
            TwinCATLogic tcLogic = host.Offline(logic, tsproj, drvRef.Data);
            Assert.Equal(0, new TcDM2ItemAutomationInterfaceHelper(logic, drvRef, channel).LoadMotor(tcLogic, "AM8031-0D00-0000", 0, null, 0, 0));

            // A second feedback taken from no data sheet (as one read from the feedback memory) counts as none.
            (channel.Block[0].Feedback ??= new System.Collections.Generic.List<DMFeedbackType>()).Add(new DMFeedbackType() { FeedbackUse = FeedbackTypeFeedbackUse.Feedback2 });
            var parameters = tcLogic.GetOfflineParameterlist();
            // The input is updated before it is read, so it includes the added second feedback.
            tcLogic.TcDriveHelper.UpdateAxisMainInput(channel, 0, parameters);
            AxisMainInput input = tcLogic.TcDriveHelper.GetAxisMainInput(channel, 0, parameters);
            Assert.True(tcLogic.TcDriveHelper.VerifyAxisMain(input).IsValid);
            // The cast throws if the helper returns another result type.
            var result = (AX8yxxAxisMainResult)tcLogic.TcDriveHelper.GetAxisMainResult(input);
            // 4294967296 is 2^32, the same increments per turn as the NC scale factor of the first
            // test.
            Assert.Equal(4294967296, result.DrvPosResoFb1?.Numerator);
            Assert.Equal(new double?[] { 9375, 67108864 }, new[] { result.DrvVeloFactor?.Numerator, result.DrvVeloFactor?.Denominator });
        }

        [Fact]
        public void AnObjectWithSubindexesTakenTwiceIntoTheStartupListIsOneCompleteAccessCommand()
        {
            string dir = DriveManagerJobTests.NewFolder(), tsproj = DriveManagerJobTests.Data("project.tsproj");
            var host = new Dm2Host();
            host.UseDescriptions(DriveManagerJobTests.Data("esi"), dir);
            var logic = host.OpenProject(tsproj, dir);
            TwinCATLogic tcLogic = host.Offline(logic, tsproj, logic.DMProj.DriveRefs[0].Data);
            CoEData velocityLoop = tcLogic.GetOfflineParameterlist().OfType<CoEData>().Single(p => p.Index == 0x3140);
            // Item1 is the command and Item2 says what the call did.
            Assert.Equal(Startuplist.EnsureInitCmdRet.CreateNew, tcLogic.Startuplist.EnsureCoEInitCmd(velocityLoop, true).Item2);
            // A second ensure of the same object must not add a command. It returns the existing
            // one, which is still a complete access command.
            var again = tcLogic.Startuplist.EnsureCoEInitCmd(velocityLoop, true);
            Assert.Equal(Startuplist.EnsureInitCmdRet.NoChangeOnExisted, again.Item2);
            Assert.True(again.Item1.CompleteAccess);
        }

        [Fact]
        public void AX5000DriveReadsItsSercosParametersAndTakesTheMainsIntoItsSoEStartupList()
        {
            string dir = DriveManagerJobTests.NewFolder(), tsproj = DriveManagerJobTests.Data("ax5000.tsproj");
            var host = new Dm2Host();
            host.UseDescriptions(DriveManagerJobTests.Data("esi"), dir);
            var logic = host.OpenProject(tsproj, dir);
            // Single() requires the project to hold exactly one drive.
            var drvRef = logic.DMProj.DriveRefs.Single();
            TwinCATLogic tcLogic = host.Offline(logic, tsproj, drvRef.Data);
            Assert.Equal(EcProtocolType.SoE, tcLogic.ProtocalType);
            Assert.IsType<AX5000TcHelper>(tcLogic.TcDriveHelper);
            Assert.Contains("P-0-0201", tcLogic.GetOfflineParameterlist().OfType<SoEData>().Select(p => p.IDN));

            var drive = new TcDM2ItemAutomationInterfaceHelper(logic, drvRef, drvRef.Data);
            Assert.Equal(0, drive.SetPowerSettings(480, 4, 5, 15));
            // The order follows the command list, P-0-0201 to P-0-0203. Data bytes are compared as
            // hex in their stored order.
            Assert.Equal(new[] { "P-0-0201:E001", "P-0-0202:0500", "P-0-0203:0F00" }, logic.GetTwinCATLogic(drvRef.Data).Startuplist.SoEInitCmdList
                .Select(c => SoE.GetIDNstr((ushort)c.IDN) + ":" + BitConverter.ToString(c.Data).Replace("-", "")));

            // The motor selection writes the motor's continuous current (S-0-0109, 2.500 A) and the control loop gains.
            var axis = new TcDM2ItemAutomationInterfaceHelper(logic, drvRef, drvRef.Data.Inverter.Channels[0]);
            Assert.Equal(0, axis.LoadMotor(tcLogic, "AM8031-0D00-0000", 0, null, 0, 0));
            // Bytes C4 09 00 00 read little-endian give 0x09C4 = 2500, the 2.500 A at three
            // decimals.
            Assert.Equal("C4090000", BitConverter.ToString(tcLogic.Startuplist.SoEInitCmdList.Single(c => c.IDN == 109).Data).Replace("-", ""));
            // Three mains commands plus two from the motor selection. The count fails if any
            // command is added or dropped.
            Assert.Equal(5, tcLogic.Startuplist.SoEInitCmdList.Count);
        }
    }
}
