using System;
using System.Drawing;
using TwinCAT.Scope2.Communications;
using System.ComponentModel;

namespace TwinCAT.Analytics.DataScout
{
    /// <summary>
    /// Main Data Source Interface.
    /// Exporters use this to send values to this place.
    /// Sample Displayers use this to plot the incoming data in certain ways.
    /// </summary>
    public interface IDataScoutInput : INotifyPropertyChanged, INotifyPropertyChanging, IDisposable
    {
        //--------------BindingProperties------------------------
        bool RefreshRequested { get; set; }

        /// <summary>
        /// Name and the display properties below are bound by sample displayers.
        /// </summary>
        string Name { get; set; } 
        Color DrawColor { get; set; }
        event EventHandler DrawColorChanged;

        bool ShowMarks { get; set; }

        event EventHandler ShowMarksChanged;

        bool Visible { get; set; }
        event EventHandler VisibleChanged;

        /// <summary>
        /// Read-only here; DataTypeChanged tells listeners when it changes.
        /// </summary>
        Scope2DataType DataType { get; }
        event EventHandler DataTypeChanged;

        //--------------Events------------------------
        // Inform the displayer of some sort of a change
        event EventHandler RequestRemove;
        event EventHandler RequestRefresh;
        event EventHandler Clear;

        /// <summary>
        /// Raised with FlushEventArgs so displayers can take over the cached samples.
        /// </summary>
        event EventHandler<FlushEventArgs> Flush;

        //-------------Methods--------------------------

        void CacheSample(Int64 time, object value);

        /// <summary>
        /// Pushes samples stored by CacheSample to the listeners.
        /// </summary>
        void FlushSamples();

        /// <summary>
        /// Discards the cached samples.
        /// </summary>
        void ClearSamples();

    }        
}
