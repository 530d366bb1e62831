using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Examples.Scope;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor;
using TwinCAT.Scope2.Tools.Dialogs.UnitWizard;
using TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages;
using TwinCAT.TargetBrowser.Utilities.Units;
using Xunit;

namespace Tests.ScopeTools
{
    /// <summary>Tests of the scope tools, run the way the example runs it.</summary>
    [Collection("Scope tools")]
    public class ToolsJobTests
    {
        /// <summary>Runs the body with the culture the formats are read from, then restores it.</summary>
        internal static void InCulture(string name, Action body)
        {
            // The old culture is restored in finally, so a failing assert cannot leave another
            // culture on this thread for later tests.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try { body(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        internal static void Select(ListScrollControlVM list, string text)
        {
            // An entry matches on its exact text or on the text followed by a space, so "kilo"
            // also finds an entry with more text after it; with no match the index is -1.
            list.SelectedPoint = list.DataList.ToList().FindIndex(entry => entry.Text == text || entry.Text.StartsWith(text + " "));
        }

        [Fact]
        public void TimeSpansAndDatesAreWrittenAndReadBack()
        {
            InCulture("en-US", () =>
            {
                TimeSpan span;
                Assert.True(TimeNDateConversions.TryParseTimespan("1.02:03:04.005", out span));
                Assert.Equal(new TimeSpan(1, 2, 3, 4, 5), span);
                Assert.Equal("1.02:03:04.005", TimeNDateConversions.TimeToDHMSF(span));
                Assert.Equal("1:02:03:04.005 d", TimeNDateConversions.TimeStampToDHMS_DynMSMYSString(span));
                // 90 seconds is written as minutes and seconds, "1:30 m".
                Assert.Equal("1:30 m", TimeNDateConversions.TimeStampToDHMS_DynMSMYSString(TimeSpan.FromSeconds(90)));

                DateTime date;
                // The date is read day first even under en-US, but written back in the en-US order
                // with a 12-hour clock.
                Assert.True(TimeNDateConversions.TryParseDate("24.12.2024 13:05:07.5", out date));
                Assert.Equal(new DateTime(2024, 12, 24, 13, 5, 7, 500), date);
                Assert.Equal("12/24/2024 1:05:07.500 PM", TimeNDateConversions.DateToDMYHMSF(date));

                Assert.False(TimeNDateConversions.TryParseTimespan("1:xx", out span));
                Assert.False(TimeNDateConversions.TryParseDate("not a date", out date));
            });
        }

        [Fact]
        public void SmallHelpersKeepConvertAndReplace()
        {
            var ring = new RingBuffer<int>(3);
            foreach (int value in new[] { 1, 2, 3, 4, 5 })
                ring.Add(value);
            Assert.True(ring.Full);
            // Indices count every add: after five adds into three slots the oldest value kept sits
            // at index 2.
            Assert.Equal(2, ring.StartIndex);
            Assert.Equal(new[] { 3, 4, 5 }, Enumerable.Range(2, 3).Select(i => ring[i]));

            var cache = new SimpleCache<string>(3);
            // Only the entry added with true survives; key 2, added with false, is gone once key 3
            // is added.
            cache.Add("kept", 1, true);
            cache.Add("b", 2, false);
            cache.Add("c", 3, false);
            Assert.Equal("kept", cache.Get(1));
            Assert.False(cache.ContainsKey(2));
            Assert.Equal("c", cache.Get(3));

            var zone = new TimeZoneConverter(TimeSpan.FromHours(2));
            // Times of day wrap at midnight: 23:00 UTC at +2 hours is 01:00, and 01:00 maps back
            // to 23:00.
            Assert.Equal(TimeSpan.FromHours(1), zone.UtcTimeOfDayToTimezone(TimeSpan.FromHours(23)));
            Assert.Equal(TimeSpan.FromHours(23), zone.TimezoneTimeOfDayToUtc(TimeSpan.FromHours(1)));

            Assert.Equal(new[] { "MAIN", "stAxis", "fPos" }, StringWorker.Split("MAIN.stAxis.fPos", "."));
            // The last 2 parts after the separator are kept.
            Assert.Equal("stAxis.fPos", StringWorker.TrimToPattern("MAIN.stAxis.fPos", ".", 2));

            string file = Path.Combine(Path.GetTempPath(), "tools-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, "alpha beta\ngamma\nbeta beta\n");
            // The count is of changed lines, not of matches: three "beta" on two lines gives 2.
            Assert.Equal(2, TextFileManipulator.ReplaceText(file, "beta", "BETA"));
            Assert.Equal(new[] { "alpha BETA", "gamma", "BETA BETA" }, File.ReadAllLines(file));
            File.Delete(file);

            TimeStat.Update();
            Thread.Sleep(30);
            TimeStat.Update();
            // The lower bound 25 leaves room for coarse sleep timing, the upper one for a slow
            // machine.
            Assert.InRange(TimeStat.ElapsedTimeInMs, 25, 2000);
        }

        [Fact]
        public void TypedKeysAreTakenOrRefusedByTheTextBoxes()
        {
            UiThread.Run(() =>
            {
                using (var form = new Form())
                {
                    var numeric = new NumericTextBox();
                    var time = new TimeTextbox { Top = 30 };
                    form.Controls.Add(numeric);
                    form.Controls.Add(time);
                    form.Show();
                    InCulture("en-US", () =>
                    {
                        // The trailing 'x' must be refused by both boxes while the digits, sign,
                        // point and exponent are taken.
                        ToolsTextBoxesVerb.Type(numeric, "-12.5e3x");
                        ToolsTextBoxesVerb.Type(time, "1:02:03x");
                        // Focus moves to the numeric box and messages are pumped, so the queued
                        // key and focus handling has run before the texts are read.
                        numeric.Focus();
                        Ui.Pump(200);
                        Assert.Equal("-12.5e3", numeric.Text);
                        Assert.Equal(-12500.0, numeric.DoubleValue);
                        // The time box shows a days field, so 1:02:03 reads as 00:01:02:03.
                        Assert.Equal("00:01:02:03", time.Text);
                        Assert.Equal(new TimeSpan(1, 2, 3).Ticks, time.TimeValue);
                    });
                }
            });
        }

        [Fact]
        public void WizardPagesGiveTheScaledUnitAndThePrefixedResult()
        {
            var chooser = new ValueTypeChooserVM(true);
            Assert.False(chooser.IsReady);
            chooser.SelectedValueType = ValueTypes.ScaledValue;
            Assert.True(chooser.IsReady && chooser.HasChanges);

            var scaled = new ScaledValueUnitSelectorVM();
            Select(scaled.QuantityListVM, "Pressure");
            Select(scaled.PrefixListVM, "kilo");
            Assert.Equal(eUnitBase.Pressure, scaled.SelectedSuitableUnit.BaseUnit);
            Assert.Equal(eUnitPrefix.kilo, scaled.SelectedPrefix);
            Assert.Equal("kPa (Pressure)", scaled.Result);
            Assert.True(scaled.IsReady && scaled.UseCreate);

            var configuration = new UnitConfiguration(new Unit(eUnitBase.Temperature, eUnitPrefix.none, 1, 0),
                new DerivedUnit(eUnitBase.Temperature, eUnitPrefix.none, 1.8, 32, "Fahrenheit", "°F"), new UnitTransformation());
            var prefix = new PrefixSelectorVM(configuration);
            Select(prefix.PrefixListVM, "milli");
            // The prefix goes to the user unit only; the source unit stays unprefixed and the 1.8
            // scale is kept.
            Assert.Equal(eUnitPrefix.none, prefix.ResultUnit.Unit.Prefix);
            Assert.Equal(eUnitPrefix.milli, prefix.ResultUnit.UserUnit.Prefix);
            Assert.Equal(1.8, prefix.ResultUnit.UserUnit.ScaleFactor);
            Assert.Equal("m°F (Temperature)", prefix.ResultUnit.ToString());
        }

        [Fact]
        public void UnitDictionaryEntriesAreAddedListedSavedAndLoaded()
        {
            // The dictionary is one shared instance, so the finally block empties it again for
            // later tests.
            UnitDictionary dictionary = UnitDictionary.Instance;
            try
            {
                dictionary.SourceDict.Add(new Unit(eUnitBase.Voltage, eUnitPrefix.none, 0.001, 0, "EL3102"));
                dictionary.SourceDict.Add(new Unit(eUnitBase.Voltage, eUnitPrefix.none, 0.0003, 0, "EL3102 [10 V]"));
                dictionary.TransDict.Add(new UnitTransformation(eUnitBase.Voltage, eUnitBase.Pressure, 2500, "Sensor P1"));
                dictionary.UserDict.Add(new DerivedUnit(eUnitBase.Pressure, eUnitPrefix.none, 0.001, 0, "Millibar", "mbar"));

                // Both source units share the EL3102 start, so they form one terminal with the
                // bracketed unit as its one presentation.
                TerminalPresentationList terminal = new SourceUnitsEditorViewModel().TerminalList.Single();
                Assert.Equal("EL3102", terminal.TerminalType.NameExtension);
                Assert.Equal("EL3102 [10 V]", terminal.TerminalPresentations.Single().NameExtension);
                Assert.Contains("Sensor P1", new TransformationEditorViewModel().TransformationListEnum.Select(t => t.ValueTransformationString));
                Assert.Contains("Millibar (mbar)", new UserUnitEditorViewModel().UserUnitListEnum.Select(u => u.ValueUserUnitString));

                var saved = new StringWriter();
                dictionary.Serialize(saved);
                // Removing the entry after saving shows that loading really brings it back.
                dictionary.TransDict.Remove(dictionary.TransDict.Single(t => t.Name == "Sensor P1"));
                Assert.DoesNotContain(dictionary.TransDict, t => t.Name == "Sensor P1");

                dictionary.Deserialize(new StringReader(saved.ToString()));
                Assert.Single(dictionary.TransDict, t => t.Name == "Sensor P1" && t.ScaleFactor == 2500);
                Assert.Equal(2, dictionary.SourceDict.Count(u => u.NameExtension != null && u.NameExtension.StartsWith("EL3102")));
                Assert.Single(dictionary.UserDict, d => d.Symbol == "mbar" && d.ScaleFactor == 0.001);
            }
            finally
            {
                // Loading an empty dictionary removes every entry this test added.
                dictionary.Deserialize(new StringReader("<UnitDictionary />"));
            }
        }

        [Fact]
        public async Task SymbolRenameAndCancelledProgressWork()
        {
            var rename = new ChangeAdsSymbolNameVM(new[] { "MAIN", "Axis1", "fPos" });
            var changed = new System.Collections.Generic.List<string>();
            rename.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            rename.ReplaceText = "Axis1";
            rename.SubstituteText = "Axis2";
            Assert.Equal(new[] { "MAIN", "Axis1", "fPos" }, rename.KnownSymbolParts);
            // Each setter raises PropertyChanged once, in the order set, and leaves the known
            // symbol parts as they were.
            Assert.Equal(new[] { "ReplaceText", "SubstituteText" }, changed);
            Assert.Equal("MAIN.Axis2.fPos", "MAIN.Axis1.fPos".Replace(rename.ReplaceText, rename.SubstituteText));

            var work = ToolsRuleTests.CountingWork(50);
            await work.DoWork();
            Assert.Equal(50, work.Progress);
            Assert.Equal("50%", work.ProgressText);
            // Cancel is called after the work finished; the test fails if that throws.
            work.Cancel();
        }
    }
}
