/*
 * Owns a comment window's toolbar and its current presenter, and keeps the presenter tied to the
 * scope project. When the toolbar's form switches, the old presenter is disposed and replaced by a
 * free-form or hierarchy presenter built on the same toolbar. The presenter setter clears the
 * project on the outgoing presenter and hands it to the incoming one, so the outgoing one no
 * longer refers to it.
 */
using TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow
{
    public class CommentWindowVM : TwinCAT.Measurement.ControlBaseModels.ModelBase
    {
        private ToolBarVM _ToolBarVM;
        private PresenterBaseVM _Presenter;
        private ScopeProject _ScopeProject;

        /// <summary>
        /// The toolbar is created and subscribed before the first presenter, because the presenter
        /// is built on it. ScopeProject is still null here, so the first presenter starts without a
        /// project.
        /// </summary>
        public CommentWindowVM()
        {
            ToolBarVM = new ToolBarVM();
            ToolBarVM.CanChangeView = true;
            ToolBarVM.FormChanged += ToolBarVM_FormChanged;
            Presenter = new FreeFormPresenterVM(ToolBarVM);
        }

        #region Properties
        public ToolBarVM ToolBarVM
        {
            get { return _ToolBarVM; }
            set
            {
                if (_ToolBarVM != value)
                {
                    _ToolBarVM = value;
                    OnToolBarVMChanged();
                }
            }
        }
        private void OnToolBarVMChanged()
        {
            RaisePropertyChanged(nameof(ToolBarVM));
        }

        public PresenterBaseVM Presenter
        {
            get { return _Presenter; }
            set
            {
                if (_Presenter != value)
                {
                    // Skipped on the first assignment, when there is no outgoing presenter to
                    // detach.
                    if (_Presenter != null)
                    {
                        OnBeforePresenterChanged();
                    }
                    _Presenter = value;
                    OnPresenterChanged();
                }
            }
        }
        private void OnBeforePresenterChanged()
        {
            Presenter.ScopeProject = null;
            RaisePropertyChanged(nameof(Presenter));
        }
        private void OnPresenterChanged()
        {
            Presenter.ScopeProject = ScopeProject;
            RaisePropertyChanged(nameof(Presenter));
        }

        public ScopeProject ScopeProject
        {
            get
            {
                return _ScopeProject;
            }
            set
            {
                if (_ScopeProject != value)
                {
                    _ScopeProject = value;
                    OnScopeProjectChanged();
                }
            }
        }
        private void OnScopeProjectChanged()
        {
            // Relies on Presenter being non-null, which the constructor sets up.
            Presenter.ScopeProject = ScopeProject;
            RaisePropertyChanged(nameof(ScopeProject));
        }

        #endregion
        #region Event handlers
        private void ToolBarVM_FormChanged(object sender, System.EventArgs e)
        {
            // The outgoing presenter is disposed before the replacement is assigned, and the
            // setter then still clears its ScopeProject.
            Presenter?.Dispose();
            if (ToolBarVM.IsFreeFormActive)
            {
                Presenter = new FreeFormPresenterVM(ToolBarVM);
            }
            else
            {
                Presenter = new HierarchyFormPresenterVM(ToolBarVM);
            }
        }
        #endregion
    }
}
