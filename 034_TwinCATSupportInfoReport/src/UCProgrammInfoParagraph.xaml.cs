/*
 * Base paragraph control: loads its layout, aligns to the top with the given margin, stores the
 * paragraph and adds its bold title as the first child of ParaControl. Subclass constructors run
 * afterwards, so their content always appears below the title.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TwinCAT.SupportInfoReport.Definition;

namespace TwinCAT.SupportInfoReport
{
    public partial class UCProgrammInfoParagraph : UserControl
    {
        public InfoParagraph Paragraph { get; internal set; }

        internal UCProgrammInfoParagraph(InfoParagraph paragraph, System.Windows.Thickness newMargin, string componentName="")
        {
            CustomComponentInitializer.internatInitializeComponent(this, ref this._contentLoaded, componentName);

            VerticalAlignment = System.Windows.VerticalAlignment.Top;
            this.Margin = newMargin;

            this.Paragraph = paragraph;
            var textBlock = new TextBlock();
            textBlock.Text = paragraph.Title;
            textBlock.FontWeight = System.Windows.FontWeights.Bold;
            ParaControl.Children.Add(textBlock);
        }
    }
}
