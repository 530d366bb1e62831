/*
 * Declares the shared types of a scope view control: two interfaces that link a styled scope
 * element to its layout settings, enumerations for graphics backend, export layout, mouse modes
 * and control states, and an internal marker record. IScopeStyled exposes ILayoutEvents, whose
 * ParentScopeStyled points back, forming a two-way link.
 */
namespace TwinCAT.Scope2.View.ScopeViewControlLib {
    using System;
    using System.Windows.Forms;

    using TwinCAT.Scope2.Communications;
    using System.Drawing.Imaging;
    using TwinCAT.Ads;

    using System.Resources;
    using System.Collections.Generic;
    using System.Drawing;
    
    using TwinCAT.TypeSystem;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using TwinCAT.IoT;

    using System.Linq;
    using System.Drawing.Drawing2D;
    using System.Windows.Markup;
    using System.Windows;
    using System.Windows.Controls;


    public interface IScopeStyled {
        ILayoutEvents Settings { get; }
        string Title { get; set; }
        object Tag { get; set; }
        int Level { get; }

        event EventHandler TitleChanged;
        int SortPriority { get; set; }
        event EventHandler Selected;
    }

    public interface ILayoutEvents {
        IScopeStyled ParentScopeStyled { get; }

        Color Color { get; set; }

        event EventHandler ColorChanged;
    }

    /// <summary>
    /// Marked obsolete, so any use of this enum raises a warning naming the replacement type.
    /// </summary>
    [System.Obsolete("Please go forward using Scope2.Communications.GraphicLibrary from TwinCAT.Scope2.Communications.dll")]
    public enum GraphicLibrary {
        GDI_Plus = 0,
        DirectX = 1
    }

    public enum ExportMode {
        Channels_in_Rows,
        Channels_in_Columns
    }

    /// <summary>
    /// Because Marker is a struct, copying it copies the Cursors reference, so copies share one
    /// cursor list.
    /// </summary>
    internal struct Marker {
        internal Int64 TimeStamp;
        internal List<CursorElement> Cursors;
        internal ScopeViewControlTriggerGroup TriggerGroup;
        internal int TriggerGroupIndex;
    }

    /// <summary>
    /// Values are explicit, and NONE is 0, so an uninitialized field means no mouse mode.
    /// </summary>
    public enum MouseModes {
        NONE = 0,
        CURSOR = 1,
        ZOOM_X = 2,
        ZOOM_Y = 3,
        ZOOM_XY = 4,
        PANNING_X = 5,
        PANNING_XY = 6,
        PANNING_Y = 7
    }

    /// <summary>
    /// With no explicit values, INVALID is 0 and is the default of an unset state.
    /// </summary>
    public enum ScopeViewControlStates {
        INVALID,
        CONFIG,
        CONNECTED,
        RUNNING,
        RECORD,
        REPLY,
        AUTOSTOP,
        ROUTERSTOP,
        SERVERROUTERSTOP,
        SERVERRESET,
        SERVERTRIGGERSTOP,
        OVERLOADSTOP,
        UNEXPECTEDSTOP,
        DETACHED
    }
}
