/*
 * Declares shared view-model contracts for drive manager pages. A callback delegate takes a base
 * view model. Two enums name how a page is left and how far that page's reaction to leaving has
 * got. Interfaces describe a page's display state, an expandable item with its own change event,
 * an asynchronous NC view refresh, and the controller and torque settings of a drive.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Handlers get the view model the command acts on.
    /// </summary>
    public delegate void executeGoOnCommand(DMBaseViewModel o);

    public enum LeavingPageMode { OnMouseLeaveTopParent, OnChangePageInternal,
    // Modes of the process data and start-up list pages.
    OnClickParaDlg,
    OnWindowClosing, }

    /// <summary>
    /// Internal, so it is only visible inside this assembly.
    /// </summary>
    internal enum ReactLeavingPageState { Done, InProcess,
    // States of the process data and start-up list pages.
    NotYet,
    Undone, }

    public interface IPageViewModel
    {
        string Name { get; set; }
        Visibility Visibility { get; set; }
        bool IsActive { get; set; }
        bool IsEnabled { get; set; }
        string PageInfo { get; set; }
        bool HasPageInfo { get; }
        ImageSource Symbol { get; set; }
    }

    public interface IExpandableViewModel
    {
        /// <summary>
        /// Gives a key for the expansion state, separate from the item's display name.
        /// </summary>
        string ExpandKey { get; }
        void OnIsExpandedChanged();
        bool IsExpanded { get; set; }
        /// <summary>
        /// A dedicated event of the standard property-changed shape, so listeners can follow
        /// expansion alone.
        /// </summary>
        event PropertyChangedEventHandler IsExpandedPropertyChanged;
    }

    public interface IShouldRefreshNCView
    {
        Task RefreshNCRlatedView();
    }

    public interface IDrvControllerViewModel
    {
        bool IsNcAvailable { get; set; }
        bool IsNcPCtrlActive { get; set; }
        bool IsNcVCtrlActive { get; set; }
        bool IsDriveVCtrlActive { get; set; }
        bool IsDrivePCtrlActive { get; set; }
        bool IsFeedback1Active { get; set; }
        bool IsFeedback2Active { get; set; }
        /// <summary>
        /// From here on the members are get-only, so callers can only read them, while the flags
        /// above can also be set.
        /// </summary>
        bool IsInternalPosition { get; }
        bool IsTffSupported { get; }
        //Tor : Torque
        string TorIffText { get; }
        string TorIcalText { get; }
        string TorIsetText { get; }
        string TorIsetAddText { get; } //addtion torque
        bool IsFieldWeakeningSupported { get; }
        bool IsTorqueCharacteristicSupported { get; }
        bool IsDrvTorIsetActive { get; }
        bool IsTorqueCtrlFilterSupported { get; }
    }
}
