using System;
using System.Collections.Generic;


namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Provides an interface to a TwinCAT DM2 scope view control. 
    /// </summary>
    public interface ITcDM2ScopeView
    {
        /// <summary>
        /// The set of axes within scope view
        /// </summary>
        /// <returns></returns>
        List<ITcDM2ScopeViewAxis> GetAxes();

        #region properties
        /// <summary>
        /// exposed scopeview control which can be embedded to the user application
        /// </summary>
        object Control { get; }

        /// <summary>
        /// the current datalog control state
        /// </summary>
        TcDM2ScopeViewState State { get; }
        #endregion

        #region public functions
        /// <summary>
        /// Refreshes the control settings with the data of the Drive Manager Scope chart wrapper
        /// </summary>
        /// <param name="dmChartWrapper">DM scope wwrapper</param>
        /// <returns>true if successful.</returns>
        bool RefreshControlSettings(DMScopeChartWrapper dmChartWrapper);

        /// <summary>
        /// reset the scopeview contrl
        /// </summary>
        void ResetControl();

        /// <summary>
        /// starts recording
        /// </summary>
        void StartRecord();

        /// <summary>
        /// stops recording
        /// </summary>
        void StopRecord();

        /// <summary>
        /// filename extension for data
        /// </summary>
        string FileExtenstion4Data { get; }

        /// <summary>
        /// saves current recording into file
        /// </summary>
        /// <param name="filename">full name of target file</param>
        void SaveRecord(string filename);

        /// <summary>
        /// filename extension for config
        /// </summary>
        string FileExtenstion4Config { get; }

        /// <summary>
        /// saves current configuration into file
        /// </summary>
        /// <param name="filename">full name of target file</param>
        void SaveConfig(string filename);

        /// <summary>
        /// save data and config
        /// </summary>
        /// <param name="filename">full name of target file</param>
        void SaveAs(string filename);

        /// <summary>
        /// releases all resources
        /// </summary>
        void Dispose();
        #endregion
    }


    /// <summary>
    /// The axis used in scope view(or you may name subchart in `multiaxis view`) left or right axis of the subchart
    /// </summary>
    public interface ITcDM2ScopeViewAxis
    {
        /// <summary>
        /// name of axis
        /// </summary>
        string Name { get; }

        /// <summary>
        /// color of axis
        /// </summary>
        int ColorValue { get; }

        /// <summary>
        /// to hide or show the axis  
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// caption coulbe the same or different of the axis's channel
        /// </summary>
        string Caption { get; set; }

        /// <summary>
        /// redraw the scopeview with the updated data and chart styles
        /// </summary>
        void InvalidateScope();

        /// <summary>
        /// The points series(channel) under an axis
        /// </summary>
        /// <returns></returns>
        List<ITcDM2ScopeViewChannel> GetChannels();
    }

    /// <summary>
    /// Represents a TwinCAT Drive Manager Scope Channel
    /// </summary>
    public interface ITcDM2ScopeViewChannel
    {
        /// <summary>
        /// The name of the channel
        /// </summary>
        string Name { get; }

        /// <summary>
        /// color of channel
        /// </summary>
        int ColorValue { get; }

        /// <summary>
        /// the scalefactor by which the underlying read values will be multiplied. If delivers device channels, the scale factor will be reset at the begining
        /// </summary>
        double ScaleFactor { get; set; }

        /// <summary>
        /// the current  amsNetid of this channel readed from drive
        /// </summary>
        string AmsNetId { get; }

        /// <summary>
        /// the current  connection port number of this channel readed from drive
        /// </summary>
        int TargetPort { get; }

        /// <summary>
        /// the indexgroup which reprensets this channel during ADI , or drive manager
        /// </summary>
        UInt32 IndexGroup { get; }

        /// <summary>
        /// the  index offset which represents this channel during ADI, or drive manager
        /// </summary>
        UInt32 IndexOffset { get; }
    }

}
