using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Examples.Scope;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor;
using TwinCAT.Scope2.Tools.Dialogs.UnitWizard;
using TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages;
using TwinCAT.TargetBrowser.Utilities.Units;
using Xunit;
using static Tests.ScopeTools.ToolsJobTests;

namespace Tests.ScopeTools
{
    /// <summary>The rules the scope tools' jobs rest on.</summary>
    [Collection("Scope tools")]
    public class ToolsRuleTests
    {
        /// <summary>A progress work counting to 100 that cancels itself at the given count, or fails there.</summary>
        internal static ProgressWindowWorkVM CountingWork(int stopAt, bool fail = false)
        {
            // An explicit delegate: a cached lambda would put a WPF-nested type into a field of this assembly.
            return new ProgressWindowWorkVM("Counting", new ProgressWindow.WorkDelegate(new Counter { StopAt = stopAt, Fail = fail }.Count));
        }

        private class Counter
        {
            public int StopAt;
            public bool Fail;

            public void Count(ProgressWindowVMBase worker, CancellationToken token)
            {
                for (int i = 1; i <= 100 && !token.IsCancellationRequested; i++)
                {
                    worker.ReportProgress(i);
                    if (i == StopAt && Fail)
                        throw new InvalidOperationException("work failed");
                    if (i == StopAt)
                        worker.Cancel();
                }
            }
        }

        [Fact]
        public void TimeSpanFieldsAreReadFromTheRight()
        {
            InCulture("en-US", () =>
            {
                TimeSpan span;
                // A day count without a fraction: the last part is the h:m:s part, not milliseconds.
                Assert.True(TimeNDateConversions.TryParseTimespan("1.02:03:04", out span));
                Assert.Equal(new TimeSpan(1, 2, 3, 4), span);
                Assert.True(TimeNDateConversions.TryParseTimespan("1.2:3", out span));
                Assert.Equal(new TimeSpan(1, 2, 3, 0), span);
                Assert.True(TimeNDateConversions.TryParseTimespan("3:04.5", out span));
                Assert.Equal(new TimeSpan(0, 0, 3, 4, 500), span);
                Assert.True(TimeNDateConversions.TryParseTimespan("0.00:00:01.005:006", out span));
                Assert.Equal(10050060, span.Ticks);
                Assert.True(TimeNDateConversions.TryParseTimespan("-1:30", out span));
                Assert.Equal(TimeSpan.FromSeconds(-90), span);
                Assert.Equal("-0.00:01:30.000", TimeNDateConversions.TimeToDHMSF(span));
                Assert.False(TimeNDateConversions.TryParseTimespan("1.2.3.4", out span));
            });
        }

        [Fact]
        public void DateFieldsAreCheckedAndMillisecondsScaledByTheirDigits()
        {
            InCulture("en-US", () =>
            {
                DateTime date;
                Assert.True(TimeNDateConversions.TryParseDate("01.02.2024 03:04:05.05", out date));
                Assert.Equal(50, date.Millisecond);
                Assert.True(TimeNDateConversions.TryParseDate("01.02.2024 03:04:05.005", out date));
                Assert.Equal(5, date.Millisecond);
                Assert.False(TimeNDateConversions.TryParseDate("30.02.2024 03:04:05", out date));
                Assert.False(TimeNDateConversions.TryParseDate("01.02.2024 24:00:00", out date));
            });
        }

        [Fact]
        public void CacheEvictsTheOldestCleanEntryAndRefusesWhenAllAreDirty()
        {
            var cache = new SimpleCache<string>(3);
            cache.Add("a", 1, false);
            cache.Add("b", 2, false);
            // Full: the oldest clean entry goes and the new clean one is kept.
            cache.Add("c", 3, false);
            Assert.False(cache.ContainsKey(1));
            Assert.Equal("c", cache.Get(3));
            Assert.Null(cache.Get(7));

            var dirty = new SimpleCache<string>(3);
            dirty.Add("a", 1, true);
            dirty.Add("b", 2, true);
            dirty.Add("clean", 3, false);
            Assert.False(dirty.ContainsKey(3));
            Assert.Throws<ArgumentOutOfRangeException>(() => dirty.Add("c", 4, true));
            Assert.True(dirty.CleanEntry(1));
            dirty.Add("c", 4, true);
            Assert.False(dirty.ContainsKey(1));
            Assert.True(dirty.ContainsKey(4));
        }

        [Fact]
        public void RingBufferDropsFromTheStartAndAnswersOutsideItsRangeWithDefault()
        {
            var ring = new RingBuffer<int>(4);
            for (int i = 1; i <= 6; i++)
                ring.Add(i * 10);
            ring.StartIndex = 4;
            Assert.Equal(2, ring.Count);
            Assert.False(ring.Full);
            Assert.Equal(50, ring[4]);
            Assert.Equal(0, ring[3]);
            Assert.Equal(60, ring.Last);
            ring.StartIndex = 1;
            Assert.Equal(4, ring.StartIndex);
        }

        [Fact]
        public void FileTextAndNamesRules()
        {
            Assert.Equal(-1, TextFileManipulator.ReplaceText(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), "a", "b"));
            string dir = Path.Combine(Path.GetTempPath(), "tools-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "f.txt");
            File.WriteAllText(file, "unchanged\n");
            Assert.Equal(0, TextFileManipulator.ReplaceText(file, "zzz", "y"));
            Assert.Equal(new[] { "f.txt" }, Directory.GetFiles(dir).Select(Path.GetFileName));
            Directory.Delete(dir, true);

            Assert.Equal("a/b", StringWorker.TrimToPattern("a/b", "/", 5));
            Assert.Equal(new[] { "a", "", "b" }, StringWorker.Split("a//b", "/"));
            Assert.Equal("Axis_1_ a_b_", CeanFileName.CleanFileName("Axis:1| a/b?"));
        }

        [Fact]
        public void NumericBoxKeysFollowItsOptions()
        {
            UiThread.Run(() =>
            {
                using (var form = new Form())
                {
                    var integer = new NumericTextBox { AllowDecimal = false, AllowNegative = false };
                    var hex = new NumericTextBox { AllowHex = true, Top = 30 };
                    var time = new TimeTextbox { Top = 60 };
                    form.Controls.AddRange(new Control[] { integer, hex, time });
                    form.Show();
                    InCulture("en-US", () =>
                    {
                        ToolsTextBoxesVerb.Type(integer, "-1.5e2 ");
                        Assert.Equal("152", integer.Text);
                        Assert.False(hex.AllowDecimal);
                        ToolsTextBoxesVerb.Type(hex, "ff");
                        Assert.Equal("xFF", hex.Text);
                        Assert.Equal(255, hex.ByteValue);
                        Assert.Equal(-1, hex.SByteValue);
                        hex.AllowDecimal = true;
                        Assert.False(hex.AllowHex);
                        Assert.Equal(0, hex.IntValue);

                        time.Text = "9:1:02:03:04";
                        ToolsTextBoxesVerb.Type(time, "");
                        integer.Focus();
                        Ui.Pump(100);
                        Assert.Equal("01:02:03:04", time.Text);
                        time.Text = "2:x:5";
                        time.Focus();
                        integer.Focus();
                        Ui.Pump(100);
                        Assert.Equal(new TimeSpan(2, 0, 5).Ticks, time.TimeValue);
                    });
                }
            });
        }

        [Fact]
        public void PrefixGoesToTheUnitWithoutAUserUnit()
        {
            var prefix = new PrefixSelectorVM(new UnitConfiguration(new Unit(eUnitBase.Pressure, eUnitPrefix.none, 0.01, 0), new DerivedUnit(), new UnitTransformation()));
            Select(prefix.PrefixListVM, "kilo");
            Assert.Equal(eUnitPrefix.kilo, prefix.ResultUnit.Unit.Prefix);
            Assert.Equal(0.01, prefix.ResultUnit.Unit.ScaleFactor);
            Assert.Equal(eUnitPrefix.none, prefix.ResultUnit.UserUnit.Prefix);
            Assert.Equal("kPa (Pressure)", prefix.ResultUnit.ToString());
            Assert.True(prefix.HasChanges);

            var unscaled = new UnscaledValueUnitSelectorVM();
            Select(unscaled.QuantityListVM, "Velocity");
            Select(unscaled.SuitableUnitListVM, "km/h");
            Assert.IsType<DerivedUnit>(unscaled.SelectedSuitableUnit);
            Assert.Equal("km/h (Speed)", unscaled.Result);
            Assert.True(unscaled.IsReady && unscaled.CanNext);
        }

        [Fact]
        public void LoadingReplacesTheEntriesAndSavingLeavesTheDefaultsOut()
        {
            UnitDictionary dictionary = UnitDictionary.Instance;
            try
            {
                int defaults = dictionary.SourceDict.Count;
                dictionary.SourceDict.Add(new Unit(eUnitBase.Current, eUnitPrefix.milli, 0.001, 4, "EL3052 - 4..20 mA [ch 1]"));
                var saved = new StringWriter();
                dictionary.Serialize(saved);
                Assert.Single(System.Xml.Linq.XElement.Parse(saved.ToString()).Descendants("Unit"));

                dictionary.SourceDict.Add(new Unit(eUnitBase.Current, eUnitPrefix.none, 1, 0, "not saved"));
                dictionary.Deserialize(new StringReader(saved.ToString()));
                Assert.Equal(defaults + 1, dictionary.SourceDict.Count);
                Unit loaded = dictionary.SourceDict.Single(u => u.NameExtension != null && u.NameExtension.StartsWith("EL3052"));
                Assert.Equal(eUnitPrefix.milli, loaded.Prefix);
                Assert.Equal(4.0, loaded.Offset);

                // A configuration named "type - variant [...]" belongs to the terminal type "type".
                dictionary.SourceDict.Add(new Unit(eUnitBase.Current, eUnitPrefix.none, 1, 0, "EL3052"));
                Assert.Equal("EL3052 - 4..20 mA [ch 1]", new SourceUnitsEditorViewModel().TerminalList.Single().TerminalPresentations.Single().NameExtension);
            }
            finally
            {
                dictionary.Deserialize(new StringReader("<UnitDictionary />"));
            }
        }

        [Fact]
        public void TerminalPagesListEachEntryOnceAndShowTheTerminalWithoutASelection()
        {
            UnitDictionary dictionary = UnitDictionary.Instance;
            try
            {
                var terminal = new Unit(eUnitBase.Voltage, eUnitPrefix.none, 0.001, 0, "EL3102");
                dictionary.SourceDict.Add(terminal);
                dictionary.SourceDict.Add(new Unit(eUnitBase.Voltage, eUnitPrefix.none, 0.0003, 0, "EL3102 [10 V]"));
                dictionary.SourceDict.Add(new Unit(eUnitBase.Voltage, eUnitPrefix.none, 0.001, 0, "[10 V]"));
                var presentation = new TerminalValuePresentationSelectorVM(terminal);
                Assert.Equal(new[] { "EL3102 [10 V]" }, presentation.TerminalListVM.DataList.Select(d => ((TerminalScrollData)d).Data.NameExtension));

                // A rebuild clears the list while an entry is selected.
                var transformation = new TerminalValueTransformationSelectorVM(terminal, true);
                string own = transformation.Result;
                transformation.TransformationListVM.SelectedPoint = 1;
                transformation.TransformationListVM.DataList.Clear();
                Assert.Equal(own, transformation.Result);

                // Without a transformation the terminal's base unit chooses the user units.
                var celsius = new Unit(eUnitBase.Temperature, eUnitPrefix.none, 1, 0);
                var userUnits = new TerminalValueUserUnitSelectorVM(null, celsius, true);
                Assert.Equal(dictionary.UserDict.Count(d => d.BaseUnit == eUnitBase.Temperature), userUnits.UserUnitListVM.DataList.Count);
                own = userUnits.Result;
                userUnits.UserUnitListVM.SelectedPoint = 1;
                userUnits.UserUnitListVM.DataList.Clear();
                Assert.Equal(own, userUnits.Result);
            }
            finally
            {
                dictionary.Deserialize(new StringReader("<UnitDictionary />"));
            }
        }

        [Fact]
        public async Task ProgressWorkThatFailsEndsAndLeavesNothingToCancel()
        {
            ProgressWindowWorkVM work = CountingWork(20, true);
            await work.DoWork();
            Assert.Equal("20%", work.ProgressText);
            work.Cancel();
            work.CancelClicked.Execute(null);

            ProgressWindowWorkVM full = CountingWork(0);
            await full.DoWork();
            Assert.Equal(100, full.Progress);
        }
    }
}
