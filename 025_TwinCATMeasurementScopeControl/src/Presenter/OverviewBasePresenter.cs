/*
 * Abstract base for overview presenters. Subclasses supply the WinForms control and the way
 * visibility is written to their model, while Visible holds the shown state and raises
 * VisibleChanged only on an actual change.
 */
using System;
using System.Windows.Forms;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// Base presenter class for overview controls and the model <see cref="TwinCAT.Measurement.Scope.API.Model.OverviewBase"/>.
    /// </summary>
    public abstract class OverviewBasePresenter : BasePresenter
    {
        private bool _visible;
        public abstract UserControl Control { get; }
        public abstract void SetVisible(bool value);
        public bool Visible
        {
            get
            {
                return _visible;
            }
            // Only subclasses can set Visible, so outside callers use SetVisible.
            protected set
            {
                if (_visible != value)
                {
                    _visible = value;
                    OnVisibleChanged();
                }
            }
        }
        public event EventHandler VisibleChanged;

        protected internal virtual void OnVisibleChanged()
        {
            VisibleChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
