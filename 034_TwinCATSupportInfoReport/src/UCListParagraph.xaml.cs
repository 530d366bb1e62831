/*
 * Renders a list paragraph as a ListBox below the base title, adding one non-focusable item for
 * each string in Values, in order.
 */
using System.Windows.Controls;
using TwinCAT.SupportInfoReport.Definition;
using System.Windows;
using System.Windows.Media.Animation;

namespace TwinCAT.SupportInfoReport
{
    internal class UCListParagraph : UCProgrammInfoParagraph
    {
        /// <summary>
        /// Yields null when the paragraph is not an InfoList, so the constructor needs one.
        /// </summary>
        public InfoList ListParagraph
        {
            get { return this.Paragraph as InfoList; }
            set { Paragraph = value; }
        }

        public UCListParagraph(InfoParagraph paragraph, Thickness newMargin)
            : base(paragraph, newMargin, "UCProgrammInfoParagraph")
        {
            var listBox = new ListBox();
            foreach (string singelValue in ListParagraph.Values)
            {
                listBox.Items.Add(new ListBoxItem() { Content = singelValue, Focusable = false });
            }
            ParaControl.Children.Add(listBox);
        }
    }
}
