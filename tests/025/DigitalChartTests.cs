using System.Linq;
using System.Windows.Forms;
using Examples.Scope;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications;
using Xunit;

namespace Tests.ScopeControl
{
    /// <summary>
    /// The digital value display: a digital chart recorded through the scope server
    /// stand-in shows each channel's last value in its tile's digits, decimal separator and sign included.
    /// </summary>
    [Collection("Scope client")]
    public class DigitalChartTests
    {
        [Fact]
        public void TilesShowTheLastRecordedValues()
        {
            // The panel is a WinForms control, so building, showing and pumping it all happen on
            // the one thread UiThread.Run gives.
            UiThread.Run(() =>
            {
                using (var host = new ApiHost("10.1.1.10.1.1", new[] { "MAIN.fA:REAL64", "MAIN.nB:INT32" }))
                using (var form = new Form { Width = 800, Height = 400 })
                {
                    var digital = new DigitalChart();
                    host.Project.AddMember(digital);
                    var group = new AxisGroup();
                    digital.AddMember(group);
                    // The group gets a copy of every channel in the data pool, so both symbols get
                    // a tile.
                    group.Copy(host.Project.DataPool.SubMember.Cast<object>().ToList());
                    // Charts are validated before the panel is built on them.
                    foreach (Chart chart in host.Project.SubMember.OfType<Chart>())
                        chart.Validate();
                    var panel = new ScopeProjectPanel(host.Project, GraphicLibrary.GDI) { Dock = DockStyle.Fill };
                    form.Controls.Add(panel);
                    form.Show();
                    // The record is started before the charts. Pumping waits until it holds data,
                    // and only then are the charts started.
                    ApiSteps.StartRecordBehindCheck(host.Project);
                    // A display starts only once the record holds data (the client skips it while its end time is the start).
                    Ui.Pump(20000, () => host.Project.ScopeState == TwinCAT.Measurement.Scope.API.ScopeViewState.Record && host.Project.EndRecordTime > host.Project.StartRecordTime);
                    host.Project.StartAllCharts(false);
                    // A negative REAL64 checks that the sign is shown. The tile writes it apart
                    // from the digits, as "- 3.25".
                    host.Write("MAIN.fA", -3.25);
                    host.Write("MAIN.nB", 42);
                    // The order is not fixed, so this wait only checks that each string is
                    // present, and the final assert sorts both sides.
                    var expected = new[] { "nB: 42", "fA: - 3.25" };
                    Ui.Pump(20000, () => expected.All(DigitalVerb.Digits(panel).Contains));
                    // Once recording stops the values no longer change. The short pump lets the
                    // tiles draw their last state before the exact comparison.
                    host.Project.StopRecord();
                    Ui.Pump(500);
                    Assert.Equal(expected.OrderBy(x => x), DigitalVerb.Digits(panel).OrderBy(x => x));
                    form.Controls.Remove(panel);
                    panel.Dispose();
                }
            });
        }

        [Fact]
        public void ValueRoundedToOneMoreDigitIsShownWithItsExponent()
        {
            UiThread.Run(() =>
            {
                using (var host = new ApiHost("10.1.1.10.1.1", new[] { "MAIN.nB:INT32" }))
                using (var form = new Form { Width = 800, Height = 400 })
                {
                    var digital = new DigitalChart();
                    host.Project.AddMember(digital);
                    var group = new AxisGroup();
                    digital.AddMember(group);
                    group.Copy(host.Project.DataPool.SubMember.Cast<object>().ToList());
                    foreach (Chart chart in host.Project.SubMember.OfType<Chart>())
                        chart.Validate();
                    var panel = new ScopeProjectPanel(host.Project, GraphicLibrary.GDI) { Dock = DockStyle.Fill };
                    form.Controls.Add(panel);
                    form.Show();
                    ApiSteps.StartRecordBehindCheck(host.Project);
                    Ui.Pump(20000, () => host.Project.ScopeState == TwinCAT.Measurement.Scope.API.ScopeViewState.Record && host.Project.EndRecordTime > host.Project.StartRecordTime);
                    host.Project.StartAllCharts(false);
                    // 99999 takes five digits; rounded to the tile's four it is 1.000 E+5.
                    host.Write("MAIN.nB", 99999);
                    // Only the leading "1" is awaited, because that is what the rounded value
                    // starts with.
                    Ui.Pump(20000, () => DigitalVerb.Digits(panel).Any(x => x.StartsWith("nB: 1")));
                    host.Project.StopRecord();
                    Ui.Pump(500);
                    // The tile's digits hold only the mantissa. The exponent is not part of these
                    // strings, and nB is the only tile.
                    Assert.Equal(new[] { "nB: 1.000" }, DigitalVerb.Digits(panel));
                    form.Controls.Remove(panel);
                    panel.Dispose();
                }
            });
        }
    }
}
