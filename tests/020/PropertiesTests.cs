using System.Linq;
using System.Windows.Forms;
using TwinCAT.BaseUI;
using TwinCAT.Core;
using Xunit;

namespace Tests.BaseUI
{
    [Collection("BaseUI")]
    public class PropertiesTests
    {
        /// <summary>
        /// Single throws unless the control holds exactly one ListView.
        /// </summary>
        private static ListView ListOf(PropertiesControl control)
        {
            return control.Controls.OfType<ListView>().Single();
        }

        [Fact]
        public void PropertiesAreAddedSelectedRemovedAndTheLayoutRoundTrips()
        {
            UiThread.Run(() =>
            {
                using (var form = new Form())
                {
                    var control = new PropertiesControl();
                    form.Controls.Add(control);
                    form.Show();
                    var a = new Property("a", "A", "1", "first");
                    var b = new Property("b", "B", "2", "second");
                    control.AddRange(new[] { a, b });
                    control.Select(new[] { b });
                    Assert.Equal(new[] { b }, control.SelectedProperty);
                    Assert.True(control.RemoveProperty(a));
                    Assert.Equal(new[] { b }, control.Properties);
                    // The row shows the second, third and fourth constructor arguments; the first
                    // is not a column.
                    Assert.Equal(new[] { "B", "2", "second" }, ListOf(control).Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

                    // Width and column order are changed before saving, so the round trip checks
                    // both.
                    ListOf(control).Columns[1].Width = 77;
                    ListOf(control).Columns[2].DisplayIndex = 0;
                    string layout = control.SerializeState();

                    // Restoring into a fresh control gives the same width and order, and saving
                    // again returns the same string.
                    var other = new PropertiesControl();
                    form.Controls.Add(other);
                    other.DeserializeState(layout);
                    Assert.Equal(77, ListOf(other).Columns[1].Width);
                    Assert.Equal(0, ListOf(other).Columns[2].DisplayIndex);
                    Assert.Equal(layout, other.SerializeState());
                }
            });
        }

        [Fact]
        public void AddingTheSamePropertyTwiceFailsAndUnknownOnesAreNotRemoved()
        {
            UiThread.Run(() =>
            {
                var control = new PropertiesControl();
                var a = new Property("a", "A", "1", "");
                control.AddProperty(a);
                // Adding the same instance twice throws ErrorException.
                Assert.Throws<ErrorException>(() => control.AddProperty(a));
                // A distinct Property with equal fields is not found, so removal matches the added
                // instance, and the list keeps its one entry.
                Assert.False(control.RemoveProperty(new Property("a", "A", "1", "")));
                Assert.Single(control.Properties);
            });
        }
    }
}
