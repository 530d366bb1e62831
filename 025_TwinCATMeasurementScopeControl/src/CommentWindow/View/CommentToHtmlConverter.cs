using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.View
{
    /// <summary>
    /// Writes a comment's document as HTML for reports: paragraphs, bulleted and numbered lists,
    /// sections, and runs with their weight, style, underline, size and colour; line breaks as
    /// br. Images are left out.
    /// </summary>
    public class CommentToHtmlConverter
    {
        public static CommentToHtmlConverter Instance { get; } = new CommentToHtmlConverter();

        public string Convert(FlowDocument document)
        {
            var html = new StringBuilder();
            AppendBlocks(html, document.Blocks);
            return html.ToString();
        }

        private static void AppendBlocks(StringBuilder html, BlockCollection blocks)
        {
            foreach (Block block in blocks)
            {
                if (block is Paragraph paragraph)
                {
                    html.Append("<p>");
                    AppendInlines(html, paragraph.Inlines);
                    html.Append("</p>");
                }
                else if (block is List list)
                {
                    // Only decimal markers give a numbered list; every other marker style, none
                    // included, becomes a bulleted list.
                    string tag = list.MarkerStyle == TextMarkerStyle.Decimal ? "ol" : "ul";
                    html.Append('<').Append(tag).Append('>');
                    foreach (ListItem item in list.ListItems)
                    {
                        html.Append("<li>");
                        AppendBlocks(html, item.Blocks);
                        html.Append("</li>");
                    }
                    html.Append("</").Append(tag).Append('>');
                }
                else if (block is Section section)
                {
                    // Sections write no element of their own, only their blocks; blocks of any
                    // other type are skipped.
                    AppendBlocks(html, section.Blocks);
                }
            }
        }

        private static void AppendInlines(StringBuilder html, InlineCollection inlines)
        {
            foreach (Inline inline in inlines)
            {
                if (inline is LineBreak)
                {
                    html.Append("<br/>");
                }
                else if (inline is Run run)
                {
                    // The text is encoded before newlines become br, so the inserted tags are not
                    // encoded themselves.
                    html.Append("<span style=\"").Append(Style(run)).Append("\">")
                        .Append(WebUtility.HtmlEncode(run.Text).Replace("\n", "<br/>")).Append("</span>");
                }
                else if (inline is Span span)
                {
                    // Spans such as Bold or Italic write no element; the runs inside carry the
                    // inherited font weight and style in their own style attribute. Inlines other
                    // than runs, breaks and spans are skipped.
                    AppendInlines(html, span.Inlines);
                }
            }
        }

        private static string Style(TextElement element)
        {
            var style = new StringBuilder();
            // Invariant culture keeps the dot in fractional sizes, e.g. "font-size:14.6666px;" and
            // not "14,6666px" under a German culture.
            style.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "font-family:{0};font-size:{1}px;", element.FontFamily?.Source, element.FontSize);
            if (element.FontWeight == FontWeights.Bold)
                style.Append("font-weight:bold;");
            if (element.FontStyle == FontStyles.Italic)
                style.Append("font-style:italic;");
            // Only the underline decoration is written; strikethrough, overline and baseline are
            // dropped.
            if (element is Inline inline && inline.TextDecorations != null && inline.TextDecorations.Any(x => x.Location == TextDecorationLocation.Underline))
                style.Append("text-decoration:underline;");
            if (element.Foreground is SolidColorBrush brush)
                style.AppendFormat("color:#{0:X2}{1:X2}{2:X2};", brush.Color.R, brush.Color.G, brush.Color.B);
            return style.ToString();
        }
    }
}
