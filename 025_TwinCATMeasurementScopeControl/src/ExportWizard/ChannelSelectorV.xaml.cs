/*
 * User control for the export wizard's channel selection view, whose constructor loads its markup
 * through a shared helper.
 */
using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    using TwinCAT.Measurement.WizardBase;

    /// <summary>
    /// Interaction logic for ChannelSelectorV.
    /// </summary>
    public partial class ChannelSelectorV : UserControl
    {

        /// <summary>
        /// default CTOR.
        /// </summary>
        public ChannelSelectorV()
        {
            // Passing _contentLoaded by reference lets the helper set the flag; the two strings
            // locate the markup resource.
            CustomComponentInitializer.internatInitializeComponent(this, ref this._contentLoaded,
                "TwinCAT.Measurement.Scope.Control", "ExportWizard/ChannelSelectorV");
        }
    }
}
