/*
 * View model for one bar item shown for a model container, with an arrow command and the state
 * that drives its display. A click on the arrow is forwarded only as the OnArrowClicked event, so
 * the owner decides what it does. Assigning ReferencedModel also sets IsTitleReadOnly, leaving the
 * title editable only for comment groups. Every property raises PropertyChanged only when its
 * value actually changes.
 */
using System;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using System.Windows;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel
{
    public class CommentGroupBarItemVM : ModelBase
    {
        /// <summary>
        /// Referenzvariable
        /// </summary>
        private System.Windows.Input.ICommand _Arrow_Click;

        public CommentGroupBarItemVM(MeasurementMemberContainerBase referencedModel)
        {
            ReferencedModel = referencedModel;
            // The field already defaults to false, so this assignment raises no notification; it
            // only spells out the start state, an arrow pointing right.
            ArrowToBottom = false;
        }
        public event EventHandler OnArrowClicked;

        /// <summary>
        /// Command
        /// </summary>
        public System.Windows.Input.ICommand Arrow_Click
        {
            get
            {
                if (this._Arrow_Click == null)
                    this._Arrow_Click = new RelayCommand(new System.Action<object>(this.OnArrow_Click));
                return this._Arrow_Click;
            }
        }

        private void OnArrow_Click(object args)
        {
            // A new EventArgs is passed on each click; with no subscribers the click has no
            // effect.
            OnArrowClicked?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Referenzvariable
        /// </summary>
        private MeasurementMemberContainerBase _ReferencedModel;

        public MeasurementMemberContainerBase ReferencedModel
        {
            get
            {
                return this._ReferencedModel;
            }
            set
            {
                // Only a real change runs the hooks, so setting the same model again leaves
                // IsTitleReadOnly and the notifications alone.
                if (this._ReferencedModel != value)
                {
                    // The before-change hook runs only when a previous model existed, so the first
                    // assignment from the constructor skips it.
                    if (this._ReferencedModel != null)
                    {
                        this.OnBeforeReferencedModelChanged();
                    }

                    this._ReferencedModel = value;
                    // Setting null clears the field but raises no ReferencedModel notification and
                    // leaves IsTitleReadOnly at its last value.
                    if (this._ReferencedModel != null)
                    {
                      
                        this.OnReferencedModelChanged();
                    }
                }
            }
        }
        private void OnBeforeReferencedModelChanged()
        {          
        }
        private void OnReferencedModelChanged()
        {
            // For example, a Chart as the model gives true, so the title cannot be edited, while a
            // CommentGroup gives false.
            IsTitleReadOnly = !(ReferencedModel is CommentGroup);
            RaisePropertyChanged(nameof(ReferencedModel));
        }

        /// <summary>
        /// Referenzvariable
        /// </summary>
        private bool _IsTitleReadOnly;
        public bool IsTitleReadOnly
        {
            get
            {
                return this._IsTitleReadOnly;
            }
            set
            {
                if (this._IsTitleReadOnly != value)
                {
                    this._IsTitleReadOnly = value;
                    this.OnIsTitleReadOnlyChanged();
                }
            }
        }
        private void OnIsTitleReadOnlyChanged()
        {
            RaisePropertyChanged(nameof(IsTitleReadOnly));
        }

        /// <summary>
        /// Never set in this class, so it starts at the enum's default, Visibility.Visible, until
        /// the owner assigns another value.
        /// </summary>
        private Visibility _IsArrowVisible;
        public Visibility IsArrowVisible
        {
            get
            {
                return this._IsArrowVisible;
            }
            set
            {
                if (this._IsArrowVisible != value)
                {
                    this._IsArrowVisible = value;
                    this.OnIsArrowVisibleChanged();
                }
            }
        }
        private void OnIsArrowVisibleChanged()
        {
            RaisePropertyChanged(nameof(IsArrowVisible));
        }


        /// <summary>
        /// true = down
        /// false = right
        /// </summary>
        private bool _ArrowToBottom;
        /// <summary>
        /// true = down
        /// false = right
        /// </summary>
        public bool ArrowToBottom
        {
            get
            {
                return this._ArrowToBottom;
            }
            set
            {
                // Only a change in direction notifies the UI, so setting true twice redraws the
                // arrow once.
                if (this._ArrowToBottom != value)
                {
                    this._ArrowToBottom = value;
                    this.OnArrowToBottomChanged();
                }
            }
        }
        private void OnArrowToBottomChanged()
        {
            RaisePropertyChanged(nameof(ArrowToBottom));
        }
    }
}
