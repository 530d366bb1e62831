/*
 * One breadcrumb segment whose btnItem and btnArrow buttons are filled and wired by
 * BreadCrumBar.SetPath; the constructor only loads its XAML through CustomComponentInitializer.
 */
using System.Windows;
using System.Windows.Controls;
using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// Interaction logic for BreadCrumItem.xaml
    /// </summary>
    public partial class BreadCrumItem : UserControl
    {
        public BreadCrumItem()
        {
            CustomComponentInitializer.internatInitializeComponent(
                this,
                ref this._contentLoaded,
                "TwinCAT.TargetBrowser.Control",
                "Controls/BreadCrumItem");
        }
    }
}
