/*
 * Builds the view model behind a layer control tool window for one scope project. It keeps an
 * observable list of the project's charts that can hold chart layers, leaving out event and
 * digital charts, and a MultiLayerVM for the project. Assigning CurrentProject drives the flow.
 * The old project's MultiLayerVM is disposed, the list is cleared and the content-changed handler
 * is detached. Then the new project's charts are gathered, the handler is attached and a new
 * MultiLayerVM is built around the first kept chart. Later additions and removals in the project
 * reach the list through that handler, and a set of color properties raise change notifications
 * for binding.
 */
namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.LayerControlModels;
    using TwinCAT.Measurement.Scope.API.Model;

    /// <summary>
    /// Holds the current project, its chart list and the multi-layer view model as shared state;
    /// GetSubMember exposes only MultiLayerVM as a child.
    /// </summary>
    public class ProjectLayerControlVM : VSToolWindowModelBase

    {
        private MultiLayerVM _MultiLayerVM;
        private ScopeProjectBase _CurrentProject;
        private ObservableCollection<Chart> _Charts;
        private Color selectedColor;
        private Color foregroundColor;
        private Color backgroundColor;
        private Color _AccentBackgroundColor;
        private Color _TextBoxBackgroundColor;
        private Color _HotColor;

        public ProjectLayerControlVM()
        {
            // Project tree images are initialized first, on every construction of this view model.
            ImageLoaderHelper.InitProjectTreeImages();
            // Charts is created here so that OnBeforeCurrentProjectChanged and
            // OnCurrentProjectChanged can clear and fill it without a null check.
            this.Charts = new ObservableCollection<Chart>();
            // All six defaults are fully opaque (alpha 255), and SelectedColor and HotColor start
            // equal; SetColors can replace them all later.
            this.SelectedColor = Color.FromArgb(
                255,
                51,
                153,
                255);
            this.BackgroundColor = Color.FromArgb(
                255,
                37,
                37,
                38);
            this.ForegroundColor = Color.FromArgb(
                255,
                241,
                241,
                241);
            this.AccentBackgroundColor = Color.FromArgb(
                255,
                45,
                45,
                48);
            this.TextBoxBackgroundColor = Color.FromArgb(
                255,
                255,
                255,
                255);
            this.HotColor = Color.FromArgb(
                255,
                51,
                153,
                255);
        }

        /// <summary>
        /// this() runs first, so Charts and the colors exist before the project is set. Because no
        /// previous project exists, the CurrentProject setter skips teardown, and
        /// OnCurrentProjectChanged then assigns a new MultiLayerVM built with the first kept chart
        /// in place of the one created on the line above.
        /// </summary>
        public ProjectLayerControlVM(ScopeProject scopeProject) : this()
        {
            this.MultiLayerVM = new MultiLayerVM(scopeProject);
            this.CurrentProject = scopeProject;

        }

        public MultiLayerVM MultiLayerVM
        {
            get
            {
                return this._MultiLayerVM;
            }
            set
            {
                // Assigning the same instance again raises no notification.
                if (this._MultiLayerVM != value)
                {
                    this._MultiLayerVM = value;
                    this.OnMultiLayerVMChanged();
                }

            }
        }

        private void OnMultiLayerVMChanged()
        {
            this.RaisePropertyChanged(nameof(MultiLayerVM));
        }

        public ScopeProjectBase CurrentProject
        {
            get
            {
                return this._CurrentProject;
            }
            set
            {
                // Only a real change runs teardown and setup, so reassigning the same project
                // keeps the list and the handler as they are.
                if (this._CurrentProject != value)
                {
                    // Teardown runs only when a previous project exists; the first assignment from
                    // null goes straight to setup.
                    if (this._CurrentProject != null)
                    {
                        this.OnBeforeCurrentProjectChanged();
                    }
                    this._CurrentProject = value;
                    this.OnCurrentProjectChanged();
                }

            }
        }

        /// <summary>
        /// Must run while the field still holds the old project, because it detaches the handler
        /// through CurrentProject. If it ran after the assignment, the handler would be removed
        /// from the new project, and the old project would keep calling into this view model.
        /// </summary>
        private void OnBeforeCurrentProjectChanged()
        {
            // The old MultiLayerVM is disposed and set to null before OnCurrentProjectChanged
            // builds a new one.
            this.MultiLayerVM?.Dispose();
            this.MultiLayerVM = null;
            this.Charts.Clear();
            this.CurrentProject.MemberContentChanged -= this.CurrentProject_MemberContentChanged;
        }



        /// <summary>
        /// Setting CurrentProject to null leaves Charts empty and MultiLayerVM null, because
        /// teardown has already cleared both.
        /// </summary>
        private void OnCurrentProjectChanged()
        {
            this.RaisePropertyChanged(nameof(CurrentProject));
            Chart firstChildWithCharts = null;
            if (this.CurrentProject != null)
            {
                // The query returns only sub members whose CanContainsChartLayer is true.
                var chartMembers = this.CurrentProject.GetSubMember<Chart>(x => x.CanContainsChartLayer);
                foreach (var childChart in chartMembers)
                {

                    // Event and digital charts are skipped here and so can never become the first
                    // chart.
                    if (childChart is EventChart || childChart is DigitalChart)
                    {
                        continue;
                    }
                    // Example: for sub members [EventChart A, Chart B, Chart C], A is skipped, B
                    // becomes firstChildWithCharts, and B and C are listed. If no chart is kept,
                    // null is passed to MultiLayerVM.
                    if (firstChildWithCharts == null)
                    {
                        firstChildWithCharts = childChart;
                    }
                    this.Charts.Add(childChart);
                }
                // The handler is attached after the initial fill so that later changes extend the
                // loaded list; OnBeforeCurrentProjectChanged detaches it again.
                this.CurrentProject.MemberContentChanged += this.CurrentProject_MemberContentChanged;
                this.MultiLayerVM = new MultiLayerVM(this.CurrentProject, firstChildWithCharts);
            }
        }

        public ObservableCollection<Chart> Charts
        {
            get
            {
                return this._Charts;
            }
            set
            {
                if (this._Charts != value)
                {
                    this._Charts = value;
                    this.OnChartsChanged();
                }

            }
        }

        private void OnChartsChanged()
        {
            this.RaisePropertyChanged(nameof(Charts));
        }




        public Color SelectedColor
        {
            get
            {
                return this.selectedColor;
            }
            set
            {
                if (this.selectedColor != value)
                {
                    this.selectedColor = value;
                    this.RaisePropertyChanged("SelectedColor");
                }

            }
        }

        public Color ForegroundColor
        {
            get
            {
                return this.foregroundColor;
            }
            set
            {
                if (this.foregroundColor != value)
                {
                    this.foregroundColor = value;
                    this.RaisePropertyChanged("ForegroundColor");
                }

            }
        }

        public Color BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }
            set
            {
                if (this.backgroundColor != value)
                {
                    this.backgroundColor = value;
                    this.RaisePropertyChanged("BackgroundColor");
                }

            }
        }

        /// <summary>
        /// Gets or sets the light control color.
        /// </summary>
        /// <value>
        /// The light control color.
        /// </value>
        public Color AccentBackgroundColor
        {
            get
            {
                return this._AccentBackgroundColor;
            }
            set
            {
                if (this._AccentBackgroundColor != value)
                {
                    this._AccentBackgroundColor = value;
                    this.LightControlColorChanged();
                }

            }
        }

        /// <summary>
        /// Lights the control color changed.
        /// </summary>
        internal void LightControlColorChanged()
        {
            this.RaisePropertyChanged(nameof(AccentBackgroundColor));
        }

        /// <summary>
        /// Gets or sets the color of the text box background.
        /// </summary>
        /// <value>
        /// The color of the text box background.
        /// </value>
        public Color TextBoxBackgroundColor
        {
            get
            {
                return this._TextBoxBackgroundColor;
            }
            set
            {
                if (this._TextBoxBackgroundColor != value)
                {
                    this._TextBoxBackgroundColor = value;
                    this.OnTextBoxBackgroundChanged();
                }

            }
        }

        private void OnTextBoxBackgroundChanged()
        {
            this.RaisePropertyChanged(nameof(TextBoxBackgroundColor));
        }

        /// <summary>
        /// Gets or sets the color of the hot.
        /// </summary>
        /// <value>
        /// The color of the hot.
        /// </value>
        public Color HotColor
        {
            get
            {
                return this._HotColor;
            }
            set
            {
                if (this._HotColor != value)
                {
                    this._HotColor = value;
                    this.OnHotColorChanged();
                }

            }
        }

        private void OnHotColorChanged()
        {
            this.RaisePropertyChanged(nameof(HotColor));
        }

        /// <summary>
        /// CurrentProjects the member content changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ContentChangedArgs{MeasurementMemberBase}" /> instance containing the event data.</param>
        private void CurrentProject_MemberContentChanged(object sender, ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> e)
        {
            // Added members are filtered as at load, and report clones are excluded too. The
            // removal loop is nested inside this check, so removals are handled only when e.Added
            // is not null.
            if (e.Added != null)
            {
                foreach (var childChart in e.Added.OfType<Chart>())
                {
                    // Here report clones are excluded, and event and digital charts are left out as
                    // at project load.
                    if(childChart.CanContainsChartLayer && !childChart.IsRptClone && !(childChart is EventChart || childChart is DigitalChart))
                    {
                        Charts.Add(childChart);
                    }
                    
                }
                foreach (var childChart in e.Removed.OfType<Chart>())
                {
                    // Charts that were filtered out were never listed, so the check skips them.
                    if (Charts.Contains(childChart))
                    {
                        Charts.Remove(childChart);
                    }

                }

            }

        }

        /// <summary>
        /// Gets the sub member.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<VSToolWindowModelBase> GetSubMember()
        {
            // MultiLayerVM is yielded as it stands, including null when no project is set.
            yield return this.MultiLayerVM;
        }

        /// <summary>
        /// Sets the colors.
        /// </summary>
        /// <param name="selectedColor">Color of the selected.</param>
        /// <param name="textColor">Color of the text.</param>
        /// <param name="backgroundOuter">The background outer.</param>
        /// <param name="lightControlColor">Color of the light control.</param>
        /// <param name="textBoxBackground">The text box background.</param>
        /// <param name="hotColor">Color of the hot.</param>
        public void SetColors(
            Color selectedColor,
            Color textColor,
            Color backgroundOuter,
            Color lightControlColor,
            Color textBoxBackground,
            Color hotColor)
        {
            // Each setter raises its notification only when the color differs, so passing
            // unchanged colors raises nothing.
            this.SelectedColor = selectedColor;
            this.BackgroundColor = backgroundOuter;
            this.ForegroundColor = textColor;
            this.AccentBackgroundColor = lightControlColor;
            this.TextBoxBackgroundColor = textBoxBackground;
            this.HotColor = hotColor;
        }
    }
}
