using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using Examples.DriveManager;
using Xunit;

namespace Tests.DriveManagerLib
{
    /// <summary>
    /// Tests of the drive manager engine (008), run the way the example runs it. They
    /// read the drive base's catalogue from the developer root, as the drive base's tests do.
    /// </summary>
    [Collection("Drive base catalogue")]
    public class DriveManagerJobTests
    {
        internal static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm2", name);

        internal static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dm2-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public DriveManagerJobTests()
        {
            Catalogue.Use(true);
        }

        [Fact]
        public void ProjectOfTheEtherCATDrivesSavesLoadsAndZipsItsDriveFiles()
        {
            string dir = NewFolder(), tsproj = Data("project.tsproj");
            var host = new Dm2Host();
            var logic = new DriveLogic(host, dir, host);
            logic.DMProj.DriveRefs.AddRange(logic.GetDriveRefsFromTwinCATEtherCATMaster(tsproj, logic.GetEtherCATMasters(tsproj).Single(), false));
            logic.SaveProject(false);
            Assert.Equal(new[] { "Drive 1 (AX8206)", "Drive 2 (AX8206)" }, logic.DMProj.DriveRefs.Select(d => logic.LoadTcDMDrive(d.FileName).Name));
            TcDMDrive loaded = logic.LoadTcDMDrive(Path.Combine(dir, "Drive 2 (AX8206).tcdmdrv"));
            Assert.Equal("AX8206-x000-0000", loaded.OrderCode);
            Assert.NotNull(loaded.DataBaseModel);
            Assert.Single(loaded.Inverter.Channels);
            logic.SaveTcDMDrive(loaded, Path.Combine(dir, "copy.tcdmdrv"), false);
            Assert.Equal("TIID^Device 1 (EtherCAT)^Drive 2 (AX8206)", logic.LoadTcDMDrive(Path.Combine(dir, "copy.tcdmdrv")).TcLink.IoItemPathName);
            string zip = Path.Combine(dir, "project.zip");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                logic.SaveProjectToArchive(dir, archive);
            using (var archive = ZipFile.OpenRead(zip))
                Assert.Equal(new[] { "Drive 1 (AX8206).tcdmdrv", "Drive 2 (AX8206).tcdmdrv" }, archive.Entries.Select(e => e.FullName.TrimStart('\\')));
        }

        [Fact]
        public void DrivesOfTheSameFamilyCompareAndImportAndADriveOfAnotherTypeIsRefused()
        {
            var host = new Dm2Host();
            var logic = new DriveLogic(host, Path.GetTempPath(), host);
            TcDMDrive target = logic.LoadTcDMDrive(Data("ax8206-0200.tcdmdrv"));
            TcDMDrive older = logic.LoadTcDMDrive(Data("ax8206-0100.tcdmdrv")), newer = logic.LoadTcDMDrive(Data("ax8206-0300.tcdmdrv"));
            VerifyResult result = DriveLogic.VerifyIfImportableDrive(target, older, false);
            Assert.True(result.IsValid && DriveLogic.VerifyIfComparableDrive(target, older).IsValid);
            Assert.Null(result.WarningMessage);
            result = DriveLogic.VerifyIfImportableDrive(target, newer, false);
            Assert.True(result.IsValid);
            Assert.StartsWith("AX8206-0000-0300 has new features", result.WarningMessage);
            TcDMDrive terminal = logic.LoadTcDMDrive(Data("el7211.tcdmdrv"));
            result = DriveLogic.VerifyIfImportableDrive(target, terminal, false);
            Assert.False(result.IsValid || DriveLogic.VerifyIfComparableDrive(target, terminal).IsValid);
            Assert.Equal("AX8206-0000-0200 has a different module type or motor type to that expected by EL7211-0010-0017", result.ErrMessage.Trim());
        }

        [Fact]
        public void SpeedControllerIsSuggestedFromTheMotorAndTunedFromTheTwoMassSystemOfAMeasuredBodePlot()
        {
            var logic = new Dm2Host().OpenProject(Data("migration.tsproj"), NewFolder());
            var channel = logic.DMProj.DriveRefs[0].Data.Inverter.Channels[0];
            float kp = 0, tn = 0;
            Assert.True(logic.GetTwinCATLogic(channel).SuggestVCtrlKpTn(channel, 0, ref kp, ref tn));
            Assert.Equal(0.000087 / ((2 * 0.707 + 1) * 0.0001875) * 0.4 / 0.9, kp, 5);
            Assert.Equal(0.015, tn, 6);

            var points = File.ReadAllLines(Data("bode.csv")).Skip(1).Select(l => l.Split(';').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray())
                .Select(v => new BodePlotFrequencyResponse(v[0], v[1], v[2])).ToArray();
            var bode = new DMAdvancedTuningBodePlotModel(1, points.Length) { FrequencyReponse = points };
            var input = new DMAdvancedTuningInputModel { MotorInertiaMass = 0.0005, KpI = 20, TnI = 0.001, MotorInductance = 0.01, MotorResistance = 5 };
            DMAdvancedTuningOutputModel output = DMAdvancedTuning.CalcCSharp(input, bode);
            Assert.Equal(DMAdvancedTuning.MechanicStructure.TwoMassSystem, output.IdentifiedStructure);
            Assert.InRange(output.TotalInertiaMass, 0.00147, 0.00153);
            Assert.InRange(output.Resonances.Antiresonance1, 145, 155);
            Assert.InRange(output.Resonances.Resonance1, 252, 268);
            Assert.Equal(4 * output.TotalInertiaMass / output.SuggestedKp, output.SuggestedTn, 9);
        }

        [Fact]
        public void AnAx5000BodePlotWhoseAccessParameterHasNoRelatedIdnsIsNull()
        {
            var access = new SoEData();
            typeof(ParaData).GetProperty("Index").SetValue(access, SoE.GetIDNfromStr("P-0-0652"));
            var plot = typeof(AX5000TcHelper).GetMethod("GetAdvancedTuningBodePlot", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(new AX5000TcHelper(null), new object[] { new DMInverterChannelType(null), new System.Collections.Generic.List<ParaData> { access } });
            Assert.Null(((System.Threading.Tasks.Task<DMAdvancedTuningBodePlotModel>)plot).Result);
        }

        [Fact]
        public void UtilitiesComputeChecksumsTimeCommandsAndKeepTheWatchLog()
        {
            byte[] check = System.Text.Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(0xCBF43926u, Crc32.ComputeChecksum(check));
            Assert.Equal(0xCBF43926u, new CRC32().calc(check));
            Assert.Equal(0x29B1u, new CRC16_CCITT().calc(check));
            Assert.Equal(0x29B1, Crc16Ccitt.ComputeChecksum(InitialCrcValue.NonZero1, check));
            Assert.Equal(0xBB3D, new Crc16(Crc16Mode.Standard).ComputeChecksum(check));
            Assert.Equal(0x2189, new Crc16(Crc16Mode.CcittKermit).ComputeChecksum(check));
            int num = 0, denom = 0;
            Assert.True(DMUtil.TryGetNumDenom(2.5, ref num, ref denom));
            Assert.Equal((25, 10), (num, denom));
            Assert.False(DMUtil.TryGetNumDenom(1.0 / 3, ref num, ref denom));

            string dir = NewFolder();
            Assert.Equal(0, new StopwatchVerb().Run(new[] { Path.Combine(dir, "times.csv"), "Scan:5", "Store:1", "Scan:1" }));
            string[] csv = File.ReadAllLines(Path.Combine(dir, "times.csv"));
            Assert.Contains("Scan;;;;2;", csv);
            Assert.Equal(2, csv.Count(l => l.StartsWith("-Scan[")));

            var host = new Dm2Host();
            var logic = new DriveLogic(host, dir, host);
            logic.SaveTcDMDrive(logic.LoadTcDMDrive(Data("watchlog.tcdmdrv")), Path.Combine(dir, "copy.tcdmdrv"), false);
            TcDMDriveWatchLog log = logic.LoadTcDMDrive(Path.Combine(dir, "copy.tcdmdrv")).WatchLog;
            Assert.Equal(250, log.UpdateIntervalInMs);
            Assert.Equal(new uint?[] { null, 0xFFFF, null }, log.WathLogItems.Select(i => i.ValueMask));
            Assert.Equal("Velocity", log.WathLogItems[2].DependOn.LookupMatchedConditionWatchLogItem(9).Alias);
            Assert.Equal(0x606C, log.WathLogItems[2].DependOn.LookupMatchedConditionWatchLogItem(9).WatchLogParaCoE.Index);
            Assert.Null(log.WathLogItems[2].DependOn.LookupMatchedConditionWatchLogItem(1));
        }

        [Fact]
        public void ExceptionsKeepTheirCauseOffsetsCopyAsOffsetsAndSafetyFunctionsCompareTheirDelayTime()
        {
            var cause = new InvalidOperationException("cause");
            Assert.Same(cause, new CalreTra.TcDriveManagerLib.Exceptions.DMException("outer", cause, 7, "test").InnerException);
            Assert.Same(cause, new CalreTra.TcDriveManagerLib.Exceptions.DMNotSupportedException("outer", cause, 7, "test").InnerException);

            var offset = new PositionOffsetType() { FeedbackId = 2 };
            var copy = (PositionOffsetType)typeof(PositionOffsetType).GetMethod("Clone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(offset, null);
            Assert.Equal(2, copy.FeedbackId);

            var slow = new SafetyFunctionErrorhandlingSS1wSTO() { Id = 1, FunctionId = 1, SS1DelayTimeID = "t" };
            var fast = new SafetyFunctionErrorhandlingSS1wSTO() { Id = 1, FunctionId = 1, SS1DelayTimeID = "t" };
            slow.SS1DelayTime = 2.0;
            fast.SS1DelayTime = 0.5;
            Assert.NotEqual(slow, fast);
            fast.SS1DelayTime = 2.0;
            Assert.Equal(slow, fast);
        }

        [Fact]
        public void TheOnlineBrakePowerOfAnAX8000IsTheMeasuredEntryForEitherResistorInBothProfiles()
        {
            foreach (var protocol in new[] { EcProtocolType.CoE_DS402, EcProtocolType.CoE_MDPZero })
            {
                var drive = new TcDMDrive();
                var external = AX8000TcHelper.GetIndexSubIndex(drive, protocol, "ExternalBrakeResistor_Power_Online");
                Assert.Equal(AX8000TcHelper.GetIndexSubIndex(drive, protocol, "InternalBrakeResistor_Power_Online"), external);
                Assert.NotEqual(AX8000TcHelper.GetIndexSubIndex(drive, protocol, "ExternalBrakeResistor_MaxPower"), external);
            }
        }

        [Fact]
        public void ProjectOfDrivesConfiguredByTheOlderToolTakesOverTheirMotorsBrakesStartupCommandsAndFeedbacks()
        {
            string dir = NewFolder(), tsproj = Data("migration.tsproj");
            var host = new Dm2Host();
            var logic = host.OpenProject(tsproj, dir);
            var block = logic.DMProj.DriveRefs[0].Data.Inverter.Channels[0].Block[0];
            Assert.Equal("AM8031-0D01-0000", block.Motor.DatabaseType.OrderCode);
            Assert.False(block.Motor.IsManualInput);
            Assert.Equal(BrakeTypeType.HoldingBrake, block.Brake.DatabaseType.BrakeType);
            Assert.Equal(new[] { "#x8011:12", "#x8011:19" }, block.Motor.Calc.CoE.InitCmds.Select(c => c.Index + ":" + c.SubIndex));
            Assert.Equal(new byte[] { 0xC8, 0, 0, 0 }, block.Motor.Calc.CoE.InitCmds[0].Data.Value);
            Assert.Equal("FB-RES-2P", block.Feedback.Single().DatabaseType.OrderCode);
            Assert.False(block.DM1MigrationError.NoMotorConfigFound || block.DM1MigrationError.NoFeedback1ParametersFound);
            var manual = logic.DMProj.DriveRefs[1].Data.Inverter.Channels[0].Block[0].Motor;
            Assert.True(manual.IsManualInput);
            Assert.Equal("Other", manual.DatabaseType.VendorName);
            logic.SaveProject(false);
            var loaded = logic.LoadTcDMDrive(logic.DMProj.DriveRefs[0].FileName).Inverter.Channels[0].Block[0];
            Assert.Equal("AM8031-0D01-0000", loaded.Motor.DatabaseType.OrderCode);
            Assert.Equal(2, loaded.Motor.Calc.CoE.InitCmds.Count);
        }

        [Fact]
        public void NameplateBinaryIsParsedWrittenBackByteForByteAndCheckedByItsCrc()
        {
            string dir = NewFolder(), tsproj = Data("project.tsproj");
            var host = new Dm2Host();
            var logic = host.OpenProject(tsproj, dir);
            TwinCATLogic tcLogic = host.Offline(logic, tsproj, logic.DMProj.DriveRefs[0].Data);
            NAMEPLATE nameplate = tcLogic.LoadNamePlateFromBinFile(Data("nameplate.bin"));
            Assert.Equal(new[] { "OrderCode", "Vendor", "Serial#", "I0rms", "Unrms", "PolePairs" }, nameplate.Items.Select(i => i.GetName()));
            Assert.Equal("2.8", nameplate.Items[3].GetDisplayValue());
            string copy = Path.Combine(dir, "copy.bin");
            Assert.True(tcLogic.SaveNamePlateAsBinFile(nameplate, copy));
            Assert.Equal(File.ReadAllBytes(Data("nameplate.bin")), File.ReadAllBytes(copy));
            Assert.True(nameplate.Items[3].TrySetDataWithDisplayValue("3.15", 0, 0, CultureInfo.InvariantCulture));
            Assert.True(nameplate.Items[2].TrySetDataWithDisplayValue("2026-0999-X", 0, 0, CultureInfo.InvariantCulture));
            Assert.True(tcLogic.SaveNamePlateAsBinFile(nameplate, copy));
            NAMEPLATE loaded = tcLogic.LoadNamePlateFromBinFile(copy);
            Assert.Equal(new[] { "2026-0999-X", "3.15" }, new[] { loaded.Items[2].GetDisplayValue(), loaded.Items[3].GetDisplayValue() });
            byte[] bytes = File.ReadAllBytes(copy);
            bytes[bytes.Length - 10] ^= 1;
            File.WriteAllBytes(copy, bytes);
            Assert.Contains("CRC16-CCITT", Assert.ThrowsAny<Exception>(() => tcLogic.LoadNamePlateFromBinFile(copy)).Message);

            // A new nameplate built from a catalogue motor, saved and parsed back.
            NAMEPLATE built = NameplateVerb.FromMotor(tcLogic, logic.DMProj.DriveRefs[0].Data.Inverter.Channels[0], "AM8031-0D00-0000");
            string motorBin = Path.Combine(dir, "motor.bin");
            Assert.True(tcLogic.SaveNamePlateAsBinFile(built, motorBin));
            loaded = tcLogic.LoadNamePlateFromBinFile(motorBin);
            // All items come back but the fixed Inrms placeholder (one data byte for a 16-bit value: no column).
            Assert.Equal(built.Items.Select(i => i.GetName()).Where(n => n != "Inrms"), loaded.Items.Select(i => i.GetName()));
            Assert.Equal(new[] { "AM8031-0D00-0000", "2.8", "0.9", "0.0545", "9000" }, new[] { "OrderCode", "I0rms", "kT", "kErms", "Nmax" }
                .Select(n => loaded.Items.First(i => i.GetName() == n).GetDisplayValue()));
        }

        [Fact]
        public void ScopeChannelSetsOfADriveChannelAndItsLinkedNcAxis()
        {
            string dir = NewFolder(), tsproj = Data("project.tsproj");
            var host = new Dm2Host();
            host.UseDescriptions(Data("esi"), dir);
            var logic = host.OpenProject(tsproj, dir);
            var channel = logic.DMProj.DriveRefs[0].Data.Inverter.Channels[0];
            TwinCATLogic tcLogic = logic.GetTwinCATLogic(channel);
            DMScopeChartWrapper drive = tcLogic.GetDriveScopeChartWrapper(channel).Result;
            Assert.Equal(new[] { "Position", "Velocity", "Lag", "Torque" }, drive.Axes.Select(a => a.Name));
            // The description's objects flagged T go into the inputs (Tx PDO), those flagged R into the outputs (Rx PDO).
            Func<string, int> index = CalreTra.TcBaseData.Extra.ParseHexDecStringToInt;
            Assert.Equal(new[] { "ACTPOS 6064 Tx", "SETPOS 607A Rx", "ACTVELO 606C Tx", "SETVELO 60FF Rx", "POSDIFF 60F4 Tx", "ACTTORQ 6077 Tx", "SETTORQ 6071 Rx" },
                drive.Axes.SelectMany(a => a.Channels).Select(c => string.Format("{0} {1:X4} {2}", c.Name, index(c.Entry.Index.Value),
                    tcLogic.ProcessData.LookupEntryAndItsPdoAndItsPdolist(index(c.Entry.Index.Value), 0, new[] { 2, 3 }).Item2.PdoType)));
            Assert.Equal(new object[] { DMScopeWrapperDataType.INT16, 2u }, new object[] { drive.Axes[3].Channels[0].DataType, drive.Axes[3].Channels[0].VariableSize });
            DMScopeChartWrapper nc = tcLogic.GetNcScopeChartWrapper(channel);
            Assert.Equal(new[] { "Position [mm]", "Velocity [mm/s]", "Lag [mm]", "Torque" }, nc.Axes.Select(a => a.Caption));
            var actPos = nc.Axes[0].Channels.First(c => c.Name == "ACTPOS");
            Assert.Equal(new object[] { 0x4100u + 12, 0x10002u, 501, "127.0.0.1.1.1" }, new object[] { actPos.IndexGroup, actPos.IndexOffset, actPos.TargetPort, actPos.AmsNetId.ToString() });
            var unlinked = logic.DMProj.DriveRefs[1].Data.Inverter.Channels[0];
            Assert.Null(logic.GetTwinCATLogic(unlinked).GetNcScopeChartWrapper(unlinked));
        }

        [Fact]
        public void EightBitDiagnosisParametersPrintWithTheirSign()
        {
            // The flag's data type 2 is a signed byte (INTEGER8), 5 an unsigned one (UNSIGNED8).
            Assert.Equal("-1", new CoEDiagParameter(new byte[] { 0x02, 0x00, 0xFF }, 0).GetParameterText("s"));
            Assert.Equal("255", new CoEDiagParameter(new byte[] { 0x05, 0x00, 0xFF }, 0).GetParameterText("s"));
        }
    }
}
