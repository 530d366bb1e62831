using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using CalreTra.TcBaseData;
using Privalix.TcDriveCommon.Helper;
using Xunit;

namespace Tests.TcBaseData
{
    /// <summary>The rules, branches and error paths that the jobs of the XML data model rest on.</summary>
    [Collection("TcBaseData registry and device pool")]
    public class TcBaseDataRuleTests
    {
        private static NameType N(string lcId, string text) => new NameType { LcId = lcId, Value = text };

        /// <summary>
        /// Every PDO built here has the same index and name, so two of them differ only in sync
        /// manager and entries.
        /// </summary>
        private static EtherCATSlavePdoType Pdo(int sm, params (string index, int bitLen, bool isFixed)[] entries) => new EtherCATSlavePdoType
        {
            Sm = sm,
            Index = new PdoTypeIndex { Value = "#x1a00" },
            Name = new[] { N("1033", "Inputs") },
            Entry = entries.Select(e => new EtherCATSlavePdoEntryType { Index = new EntryTypeIndex { Value = e.index }, SubIndex = "0", BitLen = e.bitLen, Fixed = e.isFixed, DataType = new EntryTypeDataType { Value = "UINT" } }).ToList(),
        };

        [Fact]
        public void HexAndDecimalTextParsesWithEitherPrefixCaseAndBadTextGivesZeroOrThrows()
        {
            // The prefix may be upper or lower case: "#X1f" reads as 31.
            Assert.Equal(31, "#X1f".ParseHexDecStringToInt());
            // Bad hex digits give 0, not an exception.
            Assert.Equal(0u, "#xZZ".ParseHexDecStringToUint());
            // Trailing letters make the whole text 0, not its leading 12.
            Assert.Equal(0, "12abc".ParseHexDecStringToInt());
            Assert.Equal(ulong.MaxValue, "0xFFFFFFFFFFFFFFFF".ParseHexDecStringToUlong());
            // The bit pattern is kept, so 0xFF into a signed byte reads as -1.
            Assert.Equal((sbyte)-1, "0xFF".ParseHexDecStringToDataType(typeof(sbyte)));
            // Any nonzero number, negative ones too, reads as true here, unlike ParseStringToBool
            // below.
            Assert.Equal(true, "-2".ParseHexDecStringToDataType(typeof(bool)));
            Assert.Equal(1.5, "0x1.5".ParseHexDecStringToDataType(typeof(double)));
            // For a string target the prefix is dropped but the digits are not converted: "#x10"
            // stays "10".
            Assert.Equal("10", "#x10".ParseHexDecStringToDataType(typeof(string)));
            // Types with no conversion give null.
            Assert.Null("10".ParseHexDecStringToDataType(typeof(decimal)));
            // A value too large for the target type throws instead of giving 0.
            Assert.Throws<OverflowException>(() => "300".ParseHexDecStringToDataType(typeof(byte)));
            Assert.True("TRUE".ParseStringToBool());
            // Only positive numbers count as true: "2" is true, "-1" is false.
            Assert.True("2".ParseStringToBool());
            Assert.False("-1".ParseStringToBool());
            Assert.False("yes".ParseStringToBool());
        }

        [Fact]
        public void HexBinaryAndByteTextRules()
        {
            // Empty text gives null, not an empty array.
            Assert.Null("".ConvertHexBinaryStringToByteArr());
            // Blanks are dropped anywhere, even between the two digits of one byte.
            Assert.Equal(new byte[] { 0xAB, 0x01 }, " ab 0 1 ".ConvertHexBinaryStringToByteArr());
            // An odd number of hex digits throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => "0A 1".ConvertHexBinaryStringToByteArr());
            // An array of only zero bytes counts as empty.
            Assert.True(new byte[] { 0, 0 }.IsNullOrEmpty());
            Assert.False(new byte[] { 0, 1 }.IsNullOrEmpty());
            // The text ends at the first zero byte.
            Assert.Equal("AB", new byte[] { 0x41, 0x42, 0, 0x43 }.ConvertByteArrayToString(System.Text.Encoding.ASCII));
            Assert.Equal("", new byte[] { 0, 0x41 }.ConvertByteArrayToString(System.Text.Encoding.ASCII));
        }

        [Fact]
        public void CultureNamesFallBackToEnglishThenToTheFirstName()
        {
            // Lookup order is the exact LCID, then 1033, then the first name.
            var names = new[] { N("1031", "Eingang"), N("1033", "Input"), N("1036", "Entrée") };
            Assert.Equal("Entrée", names.GetCultureName(1036));
            Assert.Equal("Input", names.GetCultureName(1041));
            Assert.Equal("Eingang", new[] { N("1031", "Eingang"), N("1036", "Entrée") }.GetCultureName(1041));
            // An LCID written in hex matches its decimal value: 0x407 is 1031.
            Assert.Equal("Eingang", new[] { N("#x407", "Eingang") }.GetCultureName(1031));
            // A null array gives an empty string, not null.
            Assert.Equal(string.Empty, ((NameType[])null).GetCultureName(1033));
            // Cloning an empty array gives null.
            Assert.Null(new NameType[0].CloneNameTypes());
        }

        [Fact]
        public void BoundsAreOpenWhereNullAndCompareIntegersAsDecimals()
        {
            // A null bound is open, and the other bound still applies.
            Assert.False(Extra.CheckValueBonds(5, null, 4, typeof(int)));
            Assert.True(Extra.CheckValueBonds(5, null, null, typeof(int)));
            // Large ulong values compare without wrapping to negative numbers.
            Assert.True(Extra.CheckValueBonds(ulong.MaxValue, 0, ulong.MaxValue, typeof(ulong)));
            Assert.False(Extra.CheckValueBonds(ulong.MaxValue, 0, long.MaxValue, typeof(ulong)));
            // Both bounds are inclusive.
            Assert.True(Extra.CheckValueBonds(2.5, 2.5, 3.0, typeof(double)));
            Assert.False(Extra.CheckValueBonds(2.5f, 3f, null, typeof(float)));
            // The bounds must be boxed as the value's own type: float bounds with a double value
            // throw.
            Assert.Throws<InvalidCastException>(() => Extra.CheckValueBonds(2.5, 0f, 3f, typeof(float)));
        }

        [Fact]
        public void FormulasNeedNoFactorAndTakeOnlyNegativeUnitExponents()
        {
            var linear = new ProfileTypeScalingEntry { Linear = new ScalingTypeLinear { Function = new ScalingTypeLinearFunction { Gradient = 2, Offset = 1 } }, TargetUnit = "#x03000000" };
            // A unit with a positive exponent adds no power-of-ten factor.
            Assert.Equal("f(x) = 2 * x + 1", linear.GetFormulaForDisplayValue(CultureInfo.InvariantCulture));
            linear.TargetUnit = "#xEE000000";
            // The high byte of the unit is read as a signed exponent: 0xEE gives 10⁻¹⁸.
            Assert.Equal("f(x) = (2 * x + 1) * 10⁻¹⁸", linear.GetFormulaForDisplayValue(CultureInfo.InvariantCulture));
            // The culture passed in sets the decimal separator.
            Assert.Equal("f(x) = (2,5 * x + 1) * 10⁻¹⁸", new ProfileTypeScalingEntry { Linear = new ScalingTypeLinear { Function = new ScalingTypeLinearFunction { Gradient = 2.5m, Offset = 1 } }, TargetUnit = "#xEE000000" }.GetFormulaForDisplayValue(new CultureInfo("de-DE")));
            linear.Factor = new ScalingTypeFactor { Value = "10" };
            // Once a Factor is set, no formula is given.
            Assert.Null(linear.GetFormulaForDisplayValue(CultureInfo.InvariantCulture));
            var vertical = new ProfileTypeScalingEntry { Linear = new ScalingTypeLinear { TwoPoints = new ScalingTypeLinearTwoPoints { ValueA_X = 1, ValueB_X = 1, ValueB_Y = 5 } } };
            // Two points with the same X define no function, so no formula is given.
            Assert.Null(vertical.GetFormulaForDisplayValue(CultureInfo.InvariantCulture));
            Assert.Equal("⁻¹⁰⁵", (-105L).ToSuperscriptNumber());
            Assert.Equal("⁰", 0L.ToSuperscriptNumber());
        }

        [Fact]
        public void ComparisonsAreNumericAndOrderFreeButEveryFieldCounts()
        {
            Assert.True(Extra.IsSameHexDecString("0x10", "16"));
            // Null and empty text compare equal, but "0" does not equal null.
            Assert.True(Extra.IsSameHexDecString(null, ""));
            Assert.False(Extra.IsSameHexDecString("0", null));
            Assert.True(Extra.IsSameHexDecStringArr(new[] { "1", "1" }, new[] { "#x1", "2" }));
            // Arrays of different lengths never match.
            Assert.False(Extra.IsSameHexDecStringArr(new[] { "1" }, new[] { "1", "2" }));
            // Name order does not matter.
            Assert.True(Extra.IsSameNameTypes(new[] { N("1033", "A"), N("1031", "B") }, new[] { N("1031", "B"), N("1033", "A") }));

            EtherCATSlavePdoType pdo = Pdo(3, ("#x6041", 16, false), ("#x6064", 32, true));
            // PDOs match in any order, and so do their entries, with indices in any number form:
            // "24641" is 0x6041.
            Assert.True(Extra.IsSamePdoArr(new[] { pdo, Pdo(2) }, new[] { Pdo(2), Pdo(3, ("0x6064", 32, true), ("24641", 16, false)) }));
            // The sync manager counts, even when every entry is the same.
            Assert.False(Extra.IsSamePdo(pdo, Pdo(2, ("#x6041", 16, false), ("#x6064", 32, true))));
            // The Fixed flag of a single entry counts.
            Assert.False(Extra.IsSamePdo(pdo, Pdo(3, ("#x6041", 16, false), ("#x6064", 32, false))));
            EtherCATSlavePdoType otherType = Pdo(3, ("#x6041", 16, false), ("#x6064", 32, true));
            otherType.Entry[0].DataType.Value = "INT";
            Assert.False(Extra.IsSamePdo(pdo, otherType));
            var moduleA = new EtherCATSlaveSlotModuleType { Name = "Motor", ModuleIdent = "#x10", TxPdo = new[] { pdo } };
            // Module names compare without case, idents numerically and PDOs by content.
            Assert.True(Extra.IsSameModule(moduleA, new EtherCATSlaveSlotModuleType { Name = "MOTOR", ModuleIdent = "16", TxPdo = new[] { pdo.Clone() } }));
            // A module without the other's TxPdo differs.
            Assert.False(Extra.IsSameModule(moduleA, new EtherCATSlaveSlotModuleType { Name = "Motor", ModuleIdent = "16" }));
        }

        [Fact]
        public void PdoEntriesWriteFixedOnlyWhenSetAndKeepItWhenCopied()
        {
            var entry = new EtherCATSlavePdoEntryType { Index = new EntryTypeIndex { Value = "#x6040" }, SubIndex = "0", BitLen = 16 };
            // Fixed is left out of the XML until it is set.
            Assert.Null(entry.GetXElement("Entry").Attribute("Fixed"));
            entry.Fixed = true;
            Assert.Equal("true", entry.GetXElement("Entry").Attribute("Fixed").Value);
            Assert.True(entry.Clone().Fixed);
            var read = (EtherCATSlavePdoType)XmlUtil.DeserializeXmlString("<EtherCATSlavePdoType><Entry Fixed=\"1\"><Index>#x6040</Index><BitLen>16</BitLen></Entry></EtherCATSlavePdoType>", typeof(EtherCATSlavePdoType), false);
            // Reading "1" sets both Fixed and FixedSpecified.
            Assert.True(read.Entry[0].Fixed && read.Entry[0].FixedSpecified);
        }

        [Fact]
        public void SlaveFollowsThePortMarkedSelectedOrItsOnlyPreviousPort()
        {
            var slave = new EtherCATSlaveType { PreviousPort = new[] { new EtherCATSlavePreviousPort { PhysAddr = 1001 }, new EtherCATSlavePreviousPort { PhysAddr = 1002, Selected = true } } };
            Assert.Equal(1002, slave.SelectedPreviousPort.PhysAddr);
            slave.PreviousPort[1].Selected = false;
            // With several ports and none marked, no port is selected.
            Assert.Null(slave.SelectedPreviousPort);
            slave.PreviousPort = new[] { new EtherCATSlavePreviousPort { PhysAddr = 1001 } };
            // A single port is followed even if it is not marked.
            Assert.Equal(1001, slave.SelectedPreviousPort.PhysAddr);
            Assert.Null(new EtherCATSlaveType().SelectedPreviousPort);
        }

        [Fact]
        public void MappingAndTransitionValuesReadAndWriteAsInTheDescriptions()
        {
            // An unset PdoMapping reads as TxPdo.
            Assert.Equal(FlagsPdoMapping.TxPdo, new SubItemTypeFlags().PdoMapping);
            var flags = (SubItemTypeFlags)XmlUtil.DeserializeXmlString("<SubItemTypeFlags><Access ReadRestrictions=\"PreOp_SafeOp\">ro</Access><PdoMapping>rt</PdoMapping></SubItemTypeFlags>", typeof(SubItemTypeFlags), false);
            // The short XML value "rt" maps to AnyRxAndTx.
            Assert.Equal(FlagsPdoMapping.AnyRxAndTx, flags.PdoMapping);
            Assert.Equal(AccessTypeReadRestrictions.PreOperational_SafeOperational, flags.Access.ReadRestrictions);
            var cmd = new DeviceTypeMailboxCoEInitCmd { Transition = new[] { DeviceTypeMailboxCoEInitCmdTransition.IP, DeviceTypeMailboxCoEInitCmdTransition.Item, DeviceTypeMailboxCoEInitCmdTransition.SO }, Index = "#x1c12" };
            // The Item transition is not written.
            Assert.Equal(new[] { "IP", "SO" }, cmd.GetXElement().Elements("Transition").Select(e => e.Value));
            var dataType = new EntryTypeDataType { SwapDataString = "Swap_Words" };
            Assert.Equal(EntryTypeDataTypeSwapData.Swap_Words, dataType.SwapData);
            dataType.SwapDataString = "";
            // Empty text reads as Unknown.
            Assert.Equal(EntryTypeDataTypeSwapData.Unknown, dataType.SwapData);
        }

        [Fact]
        public void EsiCacheIsKeptWhileTheFolderIsUnchangedAndRebuiltWhenItChanges()
        {
            TcBaseDataJobTests.SeedTwinCAT();
            string folder = TcBaseDataJobTests.CopyEsiFolder();
            string cacheFile = Path.Combine(folder + "-cache", "cache.xml");
            EtherCATDevicePool pool = EtherCATDevicePool.Instance;
            pool.SetESIFilesLocation(folder, cacheFile);
            DateTime written = File.GetLastWriteTime(cacheFile);
            // Sleeping past one second lets a rewrite get a different timestamp.
            Thread.Sleep(1100);
            pool.SetESIFilesLocation(folder, cacheFile);
            Assert.Equal(written, File.GetLastWriteTime(cacheFile));
            Assert.Equal(2, pool.EtherCatCacheENI.Files.Length);

            // Any new file in the folder causes a rebuild, but a file that is not a description is
            // not listed in the cache.
            File.WriteAllText(Path.Combine(folder, "notes.xml"), "<Notes>not a description</Notes>");
            pool.SetESIFilesLocation(folder, cacheFile);
            Assert.NotEqual(written, File.GetLastWriteTime(cacheFile));
            Assert.Equal(2, pool.EtherCatCacheENI.Files.Length);

            EtherCATCache kept = pool.EtherCatCacheENI;
            pool.SetESIFilesLocation(Path.Combine(folder, "missing"), cacheFile);
            pool.SetESIFilesLocation(folder, "");
            // A missing folder or an empty cache path leaves the current cache in place.
            Assert.Same(kept, pool.EtherCatCacheENI);
        }

        [Fact]
        public void DescriptionsAreReadOncePerPathAndFailedReadsAreRetried()
        {
            TcBaseDataJobTests.SeedTwinCAT();
            string folder = TcBaseDataJobTests.CopyEsiFolder();
            string file = Path.Combine(folder, "drives.xml");
            EtherCATDevicePool pool = EtherCATDevicePool.Instance;
            // A path is read once and the same object is returned after that.
            Assert.Same(pool.GetEtherCATInfo(file), pool.GetEtherCATInfo(file));
            string later = Path.Combine(folder, "later.xml");
            // A failed read is not remembered, so the file is read again once it exists.
            Assert.Null(pool.GetEtherCATInfo(later));
            File.Copy(file, later);
            Assert.Equal("AX5206-0000-0022", pool.GetEtherCATInfo(later).Descriptions.Devices[0].Type.Value);

            string cache = Path.Combine(folder, "a.xml"), other = Path.Combine(folder, "b.xml");
            pool.SetESIFilesLocation(folder, cache);
            // The cache written to a.xml is copied so that two paths hold the same content.
            File.Copy(cache, other);
            pool.SetEtherCATCacheTc3Path(cache);
            EtherCATCache first = pool.EtherCATCacheTc3;
            Assert.Same(first, pool.EtherCATCacheTc3);
            pool.SetEtherCATCacheTc3Path(other);
            // A new path loads a new cache object, even when the content is the same.
            Assert.NotSame(first, pool.EtherCATCacheTc3);
            Assert.Equal(other, pool.EtherCATCacheTc3.FullPath);
        }
    }
}
