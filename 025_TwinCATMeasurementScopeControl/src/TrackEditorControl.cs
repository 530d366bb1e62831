/*
 * A Windows Forms control that shows one TrackEditor through two WPF views hosted in editorHost
 * and buttonHost. Both views are bound to a single TrackEditorVM, whose ChartControl is docked
 * into the first panel of splitContainer1. Setting Project drives the lifecycle: the old view
 * model and views are torn down, then InitTrackEditor builds new ones. Assigning EditorVM moves
 * the chart control and copies the current colours into the new view model. Each colour property
 * ignores equal assignments and forwards a WPF colour whenever a view model exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.Control
{
   public partial class TrackEditorControl : UserControl
   {
      private TrackEditor _project;
      private TrackEditorVM _editorVM;
      private Color _textColor;
      private Color _inactiveTextColor;
      private Color _selectedColor;
      private Color _gridSplitColor;
      private Color _hotColor;
      private Color _backgroundColor;
      private Color _normalColor;
      private Color _editorColor;
      /// <summary>
      /// Fixed at construction and handed to every TrackEditorVM this control creates.
      /// </summary>
      private readonly Action<Exception> _DXError;
      private readonly GraphicLibrary _GraphicLibrary;

      /// <summary>
      /// Project is assigned last, so the first view model is built while the colour fields are
      /// still default. Colours set afterwards reach it through the colour setters.
      /// </summary>
      public TrackEditorControl(TrackEditor track, GraphicLibrary graphicsLibrary, Action<Exception> dxError)
      {
         InitializeComponent();

         _DXError = dxError;
         _GraphicLibrary = graphicsLibrary;
         Project = track;
      }

      public TrackEditor Project
      {
         get { return _project; }
         set
         {
            // Reference comparison skips the rebuild when the same track is assigned again.
            // Assigning null tears down without building anything, because InitTrackEditor ignores
            // a null project.
            if(_project != value)
            {
               OnBeforeProjectChanged();
               _project = value;
               OnProjectChanged();
            }
         }
      }

      /// <summary>
      /// Runs while the old project is still set. The views' DataContext is cleared before they
      /// leave the hosts, and setting EditorVM to null unhooks and disposes the old view model
      /// through OnBeforeEditorVMChanged.
      /// </summary>
      protected internal virtual void OnBeforeProjectChanged()
      {
         if(_project != null)
         {
            var wpfEditor = editorHost.Child as System.Windows.FrameworkElement;
            if(wpfEditor != null)
            {
               wpfEditor.DataContext = null;
            }

            var wpfButtons = buttonHost.Child as System.Windows.FrameworkElement;
            if(wpfButtons != null)
            {
               wpfButtons.DataContext = null;
            }

            editorHost.Child = null;
            buttonHost.Child = null;
            EditorVM = null;
         }
      }

      protected internal virtual void OnProjectChanged()
      {
         InitTrackEditor();
      }

      public TrackEditorVM EditorVM
      {
         get { return _editorVM; }
         set
         {
            if(_editorVM != value)
            {
               OnBeforeEditorVMChanged();
               _editorVM = value;
               OnEditorVMChanged();
            }
         }
      }

      /// <summary>
      /// Events are unhooked first, the chart control is taken out of the split panel while
      /// EditorVM still refers to it, and only then is the view model disposed.
      /// </summary>
      protected internal virtual void OnBeforeEditorVMChanged()
      {
         if(EditorVM != null)
         {
            EditorVM.ChartControlChanged -= EditorVM_ChartControlChanged;
            EditorVM.BeforeChartControlChanged -= EditorVM_BeforeChartControlChanged;

            RemoveChartControl();
            EditorVM.Dispose();
         }
      }

      /// <summary>
      /// The chart control is placed before subscribing. After that, the two chart-control events
      /// keep the split panel in step when the view model swaps its chart control.
      /// </summary>
      protected internal virtual void OnEditorVMChanged()
      {
         if(EditorVM != null)
         {
            AddChartControl();

            EditorVM.ChartControlChanged += EditorVM_ChartControlChanged;
            EditorVM.BeforeChartControlChanged += EditorVM_BeforeChartControlChanged;
            EditorVM.TextColor = ConvertColor(TextColor);
            EditorVM.InactiveTextColor = ConvertColor(InactiveTextColor);
            EditorVM.SelectedColor = ConvertColor(SelectedColor);
            EditorVM.GridSplitColor = ConvertColor(GridSplitColor);
            EditorVM.HotColor = ConvertColor(HotColor);
            EditorVM.BackgroundColor = ConvertColor(BackgroundColor);
            EditorVM.NormalColor = ConvertColor(NormalColor);
            EditorVM.EditorColor = ConvertColor(BackColor);
         }
      }

      public Color TextColor
      {
         get { return _textColor; }
         set
         {
            if(_textColor != value)
            {
               _textColor = value;
               OnTextColorChanged();
            }
         }
      }

      /// <summary>
      /// Text colour also sets the control's own ForeColor, so WinForms parts follow it.
      /// </summary>
      protected internal virtual void OnTextColorChanged()
      {
         if(EditorVM != null)
         {
            EditorVM.TextColor = ConvertColor(TextColor);
         }
         this.ForeColor = TextColor;
      }

      public Color InactiveTextColor
      {
         get { return _inactiveTextColor; }
         set
         {
            if(_inactiveTextColor != value)
            {
               _inactiveTextColor = value;
               OnInactiveTextColorChanged();
            }
         }
      }

      protected internal virtual void OnInactiveTextColorChanged()
      {
         if(EditorVM != null)
         {
            EditorVM.InactiveTextColor = ConvertColor(InactiveTextColor);
         }
      }

      public Color SelectedColor
      {
         get { return _selectedColor; }
         set
         {
            if(_selectedColor != value)
            {
               _selectedColor = value;
               OnSelectedColorChanged();
            }
         }
      }

      protected internal virtual void OnSelectedColorChanged()
      {
         if(EditorVM != null)
         {
            EditorVM.SelectedColor = ConvertColor(SelectedColor);
         }
      }

      public Color GridSplitColor
      {
         get { return _gridSplitColor; }
         set
         {
            if(_gridSplitColor != value)
            {
               _gridSplitColor = value;
               OnGridSplitColorChanged();
            }
         }
      }

      protected internal virtual void OnGridSplitColorChanged()
      {
         if(EditorVM != null)
         {
            EditorVM.GridSplitColor = ConvertColor(GridSplitColor);
         }
      }

      public Color HotColor
      {
         get { return _hotColor; }
         set
         {
            if(_hotColor != value)
            {
               _hotColor = value;
               OnHotColorChanged();
            }
         }
      }

      protected internal virtual void OnHotColorChanged()
      {
         if(EditorVM != null)
         {
            EditorVM.HotColor = ConvertColor(HotColor);
         }
      }

      public Color BackgroundColor
      {
         get { return _backgroundColor; }
         set
         {
            if(_backgroundColor != value)
            {
               _backgroundColor = value;
               OnBackgroundColorChanged();
            }
         }
      }

      /// <summary>
      /// Background colour also becomes the control's BackColor.
      /// </summary>
      protected internal virtual void OnBackgroundColorChanged()
      {
         if(EditorVM != null)
         {
            EditorVM.BackgroundColor = ConvertColor(BackgroundColor);
         }
         this.BackColor = BackgroundColor;
      }

      public Color NormalColor
      {
         get { return _normalColor; }
         set
         {
            if(_normalColor != value)
            {
               _normalColor = value;
               OnNormalColorChanged();
            }
         }
      }

      /// <summary>
      /// The splitter colour is only touched while a view model exists.
      /// </summary>
      protected internal virtual void OnNormalColorChanged()
      {
         if(EditorVM != null)
         {
            if(splitContainer1 != null)
            {
               splitContainer1.BackColor = NormalColor;
            }
            EditorVM.NormalColor = ConvertColor(NormalColor);
         }
      }

      public Color EditorColor
      {
         get { return _editorColor; }
         set
         {
            if(_editorColor != value)
            {
               _editorColor = value;
               OnEditorColorChanged();
            }
         }
      }

      private void OnEditorColorChanged()
      {
         if(EditorVM != null)
         {
            EditorVM.EditorColor = ConvertColor(EditorColor);
         }
      }


      /// <summary>
      /// Copies each channel unchanged, so ARGB 128, 255, 0, 0 becomes a half-transparent WPF red.
      /// </summary>
      private System.Windows.Media.Color ConvertColor(Color convert)
      {
         return System.Windows.Media.Color.FromArgb(convert.A, convert.R, convert.G, convert.B);
      }

      /// <summary>
      /// One view model is built and set as DataContext on both WPF views before EditorVM is
      /// assigned. This means the views are already bound when OnEditorVMChanged adds the chart
      /// control and pushes colours.
      /// </summary>
      private void InitTrackEditor()
      {
         if(Project != null)
         {
            var editorVM = new TrackEditorVM(Project, _GraphicLibrary, _DXError);
            TrackEditorView editorView = new TrackEditorView();
            editorView.DataContext = editorVM;
            editorHost.Child = editorView;

            TrackButtonsV buttons = new TrackButtonsV();
            buttons.DataContext = editorVM;
            buttonHost.Child = buttons;

            EditorVM = editorVM;
         }
      }

      /// <summary>
      /// A repeated call does nothing, because a chart control already in Panel1 is not added twice
      /// and one not in it is not removed.
      /// </summary>
      private void AddChartControl()
      {
         if(EditorVM != null && EditorVM.ChartControl != null
            && !splitContainer1.Panel1.Controls.Contains(EditorVM.ChartControl))
         {
            EditorVM.ChartControl.Dock = DockStyle.Fill;
            splitContainer1.Panel1.Controls.Add(EditorVM.ChartControl);
         }
      }

      private void RemoveChartControl()
      {
         if(EditorVM != null && EditorVM.ChartControl != null
            && splitContainer1.Panel1.Controls.Contains(EditorVM.ChartControl))
         {
            splitContainer1.Panel1.Controls.Remove(EditorVM.ChartControl);
         }
      }

      private void EditorVM_ChartControlChanged(object sender, EventArgs e)
      {
         AddChartControl();
      }

      /// <summary>
      /// Fires while the old chart control is still current, so it can be removed before
      /// ChartControlChanged docks the new one.
      /// </summary>
      private void EditorVM_BeforeChartControlChanged(object sender, EventArgs e)
      {
         RemoveChartControl();
      }
   }
}
