/*
 * A WPF user control that shows a chart view model: assigning ViewModel takes the old model's
 * chart out of ChartHost and the DataContext, then puts the new model's ChartControl in ChartHost
 * and makes the model the DataContext. AddTrackPossibleEventArgs carries a pair of tracks and a
 * Possible flag for a handler to set.
 */
using System;
using System.Windows.Controls;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.Control
{
  /// <summary>
  /// Interaction logic for DataScoutChartV.xaml
  /// </summary>
  public partial class DataScoutChartV : UserControl
  {
    private DataScoutChartVM _ViewModel;

    public DataScoutChartV()
    {
      InitializeComponent();

      ViewModel = new DataScoutChartVM(GraphicLibrary.GDI, null);
    }

    /// <summary>
    /// With createViewModel false, ViewModel stays null and ChartHost stays empty until a view
    /// model is assigned.
    /// </summary>
    public DataScoutChartV(bool createViewModel = true)
    {
      InitializeComponent();

      if (createViewModel)
        ViewModel = new DataScoutChartVM(GraphicLibrary.GDI, null);
    }

    public DataScoutChartVM ViewModel
    {
      get { return _ViewModel; }
      set
      {
        // Assigning the current instance again does nothing.
        if (_ViewModel != value)
        {
          if (_ViewModel != null)
            OnBeforeViewModelChanged();
          _ViewModel = value;
          OnViewModelChanged();
        }
      }
    }

    private void OnBeforeViewModelChanged()
    {
      // Clears only when the DataContext is still the outgoing model, so a DataContext set from
      // elsewhere is kept.
      if (DataContext == ViewModel)
      {
        ChartHost.Child = null;
        DataContext = null;
      }
    }

    private void OnViewModelChanged()
    {
      if (ViewModel != null)
      {
        ChartHost.Child = ViewModel.ChartControl;
        DataContext = ViewModel;
      }
    }
  }
  #region EventArgs

  internal class AddTrackPossibleEventArgs : EventArgs
  {
    public AddTrackPossibleEventArgs(BaseTrack check, BaseTrack to)
    {
      CheckTrack = check;
      TargetTrack = to;
      // Possible starts false; a handler has to set it to true.
      Possible = false;
    }

    public BaseTrack CheckTrack { get; }
    public BaseTrack TargetTrack { get; }
    public bool Possible { get; set; }
  }
  #endregion
}
