/*
 * Renders a text paragraph as a wrapping TextBlock, placed in ParaControl after the bold title
 * that the base constructor adds.
 */
using System.Windows.Controls;
using TwinCAT.SupportInfoReport.Definition;
using System.Windows;
using System.Windows.Media.Animation;

namespace TwinCAT.SupportInfoReport
{
    internal class UCTextParagraph : UCProgrammInfoParagraph
    {
        /// <summary>
        /// Yields null when the paragraph is not an InfoText, so the constructor needs an InfoText.
        /// </summary>
        public InfoText TextParagraph
        {
            get { return this.Paragraph as InfoText; }
            set { Paragraph = value; }
        }

        public UCTextParagraph(InfoParagraph paragraph, Thickness newMargin)
            : base(paragraph, newMargin, "UCProgrammInfoParagraph")
        {
            var textBlock = new TextBlock();
            textBlock.TextWrapping = TextWrapping.Wrap;
            textBlock.Text = TextParagraph.Value;
            ParaControl.Children.Add(textBlock);
        }
    }
}
