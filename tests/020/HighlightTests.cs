using System.Drawing;
using System.Windows.Forms;
using TwinCAT.BaseUI;
using Xunit;

namespace Tests.BaseUI
{
    [Collection("BaseUI")]
    public class HighlightTests
    {
        /// <summary>
        /// Selecting moves the caret and selection of the box; SelectionColor then reports the
        /// colour of that range.
        /// </summary>
        private static Color ColourAt(RichTextBox box, int start, int length)
        {
            box.Select(start, length);
            return box.SelectionColor;
        }

        [Fact]
        public void KeywordsAreColouredAndTypingMakesTheTextDirty()
        {
            UiThread.Run(() =>
            {
                using (var form = new Form())
                {
                    var box = new SyntaxHighlightingTextBox();
                    form.Controls.Add(box);
                    form.Show();
                    box.Keywords = new[] { "IF", "THEN" };
                    // Text set this way leaves the box clean; only the typing below makes it
                    // dirty.
                    box.SetText("if x THEN y", false);
                    Assert.False(box.IsDirty);
                    // Matching ignores case by default, so "if" is coloured by the keyword "IF".
                    // Offsets: "if" is 0..1, "x" is 3, "THEN" is 5..8.
                    Assert.Equal(Color.Blue, ColourAt(box, 0, 2));
                    Assert.Equal(Color.Black, ColourAt(box, 3, 1));
                    Assert.Equal(Color.Blue, ColourAt(box, 5, 4));
                    string keyword;
                    int index;
                    // Index 7 lies inside "THEN"; the lookup returns the whole keyword and its
                    // start, 5.
                    Assert.True(box.GetKeywordAtCharIndex(7, out keyword, out index));
                    Assert.Equal("THEN", keyword);
                    Assert.Equal(5, index);

                    // A zero-length selection at the end makes the next assignment an append.
                    box.Select(box.TextLength, 0);
                    box.SelectedText = " z";
                    Assert.True(box.IsDirty);
                }
            });
        }

        [Fact]
        public void TheCaretLineIsTheTextLineBelowAWrappedLine()
        {
            UiThread.Run(() =>
            {
                using (var form = new Form { Width = 200, Height = 200 })
                {
                    var box = new SyntaxHighlightingTextBox { Dock = DockStyle.Fill, WordWrap = true };
                    form.Controls.Add(box);
                    form.Show();
                    // In a 200-pixel-wide box the first line wraps, so screen lines and text lines
                    // differ; the caret ends up in the third text line.
                    box.SetText("aaaa bbbb cccc dddd eeee ffff gggg hhhh iiii jjjj kkkk llll mmmm\nsecond\nthird line", false);
                    box.Select(box.Text.IndexOf("third") + 2, 0);
                    Assert.Equal("third line", box.GetActualLineText());
                    // "third line" has 10 characters; no line break is counted.
                    Assert.Equal(10, box.GetLengthOfActualLine());
                }
            });
        }

        [Fact]
        public void CaseSensitiveModeLeavesOtherCasingUncoloured()
        {
            UiThread.Run(() =>
            {
                using (var form = new Form())
                {
                    var box = new RichTextBox();
                    form.Controls.Add(box);
                    form.Show();
                    box.Text = "if IF";
                    // Setting Keywords colours the text already in the box.
                    var highlighter = new SyntaxHighlighter(box) { Keywords = new[] { "IF" } };
                    Assert.Equal(Color.Blue, ColourAt(box, 0, 2));
                    box.Select(0, 0);
                    // Turning off case-insensitive matching recolours at once: "if" returns to
                    // black, only "IF" stays blue, and IsKeyword follows the same rule.
                    highlighter.CaseInsensitive = false;
                    Assert.Equal(Color.Black, ColourAt(box, 0, 2));
                    Assert.Equal(Color.Blue, ColourAt(box, 3, 2));
                    Assert.False(highlighter.IsKeyword("if"));
                }
            });
        }
    }
}
