using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.Measurement.WizardBase
{
    /// <summary>
    /// A wizard: its pages (OpenViewModels) stand in the menu (MenueVM) in order. Going on from a
    /// page (Next, or choosing a later point of the menu) first asks createFollowingPage to build
    /// the page after it from the page's choices; the page's choices are then saved. Back and
    /// earlier points go back without building. Create ends the wizard, Cancel closes it.
    /// </summary>
    public abstract class MainWizardViewVM : ModelBase
    {
        private UserControlViewModelBase selectedOpenViewModel;
        private bool canNext;
        private bool canBack;
        private bool createVisibility;
        private bool informationIcoVisibility;
        private bool close;
        private string infoText = string.Empty;
        private int currentPoint = -1;
        private bool navigating;
        private object mainGrid;

        /// <summary>Duration of the move to another page in the view (ms).</summary>
        protected double duration = 300;

        /// <summary>True while the page after the current one is being built.</summary>
        protected bool refreshOldPage;

        protected MainWizardViewVM()
        {
            MenueVM = new ListScrollControlVM();
            MenueVM.SelectedPointChanged += MenueVM_SelectedPointChanged;
            OpenViewModels.CollectionChanged += (s, e) => OpenViewModelsChanges?.Invoke(this, e);
            NextCommand = new RelayCommand(o => Next(), o => CanNext);
            BackCommand = new RelayCommand(o => Back(), o => CanBack);
            CreateCommand = new RelayCommand(o => Create());
            CancelCommand = new RelayCommand(o => Cancel());
        }

        public ObservableCollection<UserControlViewModelBase> OpenViewModels { get; } = new ObservableCollection<UserControlViewModelBase>();

        /// <summary>Views of the pages, where the wizard was given them (same order).</summary>
        public ObservableCollection<object> Views { get; } = new ObservableCollection<object>();

        public ListScrollControlVM MenueVM { get; private set; }

        public ICommand NextCommand { get; private set; }
        public ICommand BackCommand { get; private set; }
        public ICommand CreateCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public event EventHandler<NotifyCollectionChangedEventArgs> OpenViewModelsChanges;

        public event EventHandler CloseChanged;

        /// <summary>Asks the view to move to a page (index, duration in ms).</summary>
        public event EventHandler<IntEventArg> GotoRequested;

        /// <summary>
        /// The grid of the view holding the pages side by side (created on first use).
        /// </summary>
        public System.Windows.Controls.Grid MainGrid
        {
            get
            {
                if (mainGrid == null)
                    mainGrid = new System.Windows.Controls.Grid();
                return (System.Windows.Controls.Grid)mainGrid;
            }
        }

        public UserControlViewModelBase SelectedOpenViewModel
        {
            get { return selectedOpenViewModel; }
            set
            {
                if (selectedOpenViewModel == value)
                    return;
                if (selectedOpenViewModel != null)
                {
                    selectedOpenViewModel.PropertyChanged -= SelectedOpenViewModel_PropertyChanged;
                    selectedOpenViewModel.IsCurrentOpen = false;
                }
                selectedOpenViewModel = value;
                if (value != null)
                {
                    value.PropertyChanged -= SelectedOpenViewModel_PropertyChanged;
                    value.PropertyChanged += SelectedOpenViewModel_PropertyChanged;
                }
                RaisePropertyChanged(nameof(SelectedOpenViewModel));
            }
        }

        public bool CanNext
        {
            get { return canNext; }
            set { if (canNext != value) { canNext = value; RaisePropertyChanged(nameof(CanNext)); } }
        }

        public bool CanBack
        {
            get { return canBack; }
            set { if (canBack != value) { canBack = value; RaisePropertyChanged(nameof(CanBack)); } }
        }

        public bool CreateVisibility
        {
            get { return createVisibility; }
            set { if (createVisibility != value) { createVisibility = value; RaisePropertyChanged(nameof(CreateVisibility)); } }
        }

        public bool InformationIcoVisibility
        {
            get { return informationIcoVisibility; }
            set { if (informationIcoVisibility != value) { informationIcoVisibility = value; RaisePropertyChanged(nameof(InformationIcoVisibility)); } }
        }

        public string InfoText
        {
            get { return infoText; }
            set { if (infoText != value) { infoText = value; RaisePropertyChanged(nameof(InfoText)); } }
        }

        /// <summary>Set when the wizard is to close; the view closes on CloseChanged.</summary>
        public bool Close
        {
            get { return close; }
            set
            {
                if (close != value)
                {
                    close = value;
                    RaisePropertyChanged(nameof(Close));
                    CloseChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Whether the wizard ended with Create.</summary>
        public bool Created { get; private set; }

        #region Pages

        public void AddUserControl(UserControlViewModelBase viewModel)
        {
            InsertUserControl(viewModel, OpenViewModels.Count);
        }

        public void AddUserControl(object view, UserControlViewModelBase viewModel)
        {
            InsertUserControl(view, viewModel, OpenViewModels.Count);
        }

        public void InsertUserControl(UserControlViewModelBase viewModel, int index)
        {
            InsertUserControl(null, viewModel, index);
        }

        public void InsertUserControl(object view, UserControlViewModelBase viewModel, int index)
        {
            index = Math.Max(0, Math.Min(index, OpenViewModels.Count));
            Views.Insert(index, view);
            OpenViewModels.Insert(index, viewModel);
            MenueVM.DataList.Insert(index, viewModel);
        }

        protected virtual void RemoveUserControl(int position)
        {
            if (position < 0 || position >= OpenViewModels.Count)
                return;
            var page = OpenViewModels[position];
            MenueVM.DataList.Remove(page);
            OpenViewModels.RemoveAt(position);
            Views.RemoveAt(position);
            if (page == SelectedOpenViewModel)
                SelectedOpenViewModel = null;
        }

        /// <summary>Removes the pages from start on (count of them, or all).</summary>
        protected void RemoveUserControlRange(int start, int count = int.MaxValue)
        {
            int end = count >= OpenViewModels.Count - start ? OpenViewModels.Count - 1 : start + count - 1;
            for (int i = end; i >= Math.Max(0, start); i--)
                RemoveUserControl(i);
        }

        /// <summary>Removes the pages after the current one.</summary>
        protected void ClearFollowingPages()
        {
            int index = OpenViewModels.IndexOf(SelectedOpenViewModel);
            if (index >= 0)
                RemoveUserControlRange(index + 1);
        }

        #endregion

        #region Navigation

        public void Next()
        {
            if (CanNext && SelectedOpenViewModel != null)
                NavigateTo(OpenViewModels.IndexOf(SelectedOpenViewModel) + 1);
        }

        public void Back()
        {
            if (CanBack && currentPoint > 0)
                NavigateTo(currentPoint - 1);
        }

        protected virtual void Cancel()
        {
            Close = true;
        }

        /// <summary>Ends the wizard; wizards check their result first.</summary>
        protected virtual void Create()
        {
            Created = true;
            Close = true;
        }

        /// <summary>
        /// Builds (or keeps) the page after the current one; false when there is none, so the
        /// wizard stays on the current page.
        /// </summary>
        protected abstract bool createFollowingPage(int nextSelectionPage);

        private void MenueVM_SelectedPointChanged(object sender, IntEventArg e)
        {
            if (!navigating)
                NavigateTo(e.value);
        }

        /// <summary>
        /// Goes to the page: forward page by page, each ready page building the next one and
        /// saving its choices; it stops at a page that is not ready or has no page after it.
        /// </summary>
        private void NavigateTo(int target)
        {
            navigating = true;
            try
            {
                while (currentPoint >= 0 && currentPoint < target)
                {
                    var page = OpenViewModels[currentPoint];
                    SelectedOpenViewModel = page;
                    refreshOldPage = true;
                    bool built;
                    try
                    {
                        built = page.IsReady && page.CanNext && createFollowingPage(currentPoint + 1) && currentPoint + 1 < OpenViewModels.Count;
                    }
                    finally
                    {
                        refreshOldPage = false;
                    }
                    if (!built)
                    {
                        target = currentPoint;
                        break;
                    }
                    page.SaveCurrentState();
                    currentPoint++;
                }
                if (currentPoint > target && currentPoint < OpenViewModels.Count)
                    OpenViewModels[currentPoint].ResetToOldState();
                currentPoint = Math.Min(Math.Max(target, OpenViewModels.Count > 0 ? 0 : -1), OpenViewModels.Count - 1);
                MenueVM.EnableAll();
                MenueVM.SelectedPoint = currentPoint;
                SelectedOpenViewModel = currentPoint >= 0 ? OpenViewModels[currentPoint] : null;
                if (SelectedOpenViewModel != null)
                    RefreshSelectedPoint();
            }
            finally
            {
                navigating = false;
            }
        }

        /// <summary>
        /// Shows the selected page and sets the buttons after it.
        /// </summary>
        protected virtual void RefreshSelectedPoint()
        {
            Goto(MenueVM.SelectedPoint, duration);
            var page = SelectedOpenViewModel;
            page.IsCurrentOpen = true;
            CanBack = MenueVM.SelectedPoint > 0;
            CanNext = page.CanNext && page.IsReady;
            CreateVisibility = page.UseCreate;
            InformationIcoVisibility = page.HaveInformation;
            InfoText = page.InformationText;
            if (!page.IsReady || page.HaveChanges)
                MenueVM.DisableRange(MenueVM.SelectedPoint + 1, OpenViewModels.Count);
        }

        /// <summary>
        /// A change of the current page: its readiness sets Next and the later points of the
        /// menu, its information text the wizard's.
        /// </summary>
        protected virtual void SelectedOpenViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var page = sender as UserControlViewModelBase;
            if (page == null || page != SelectedOpenViewModel)
                return;
            switch (e.PropertyName)
            {
                case nameof(UserControlViewModelBase.IsReady):
                case nameof(UserControlViewModelBase.CanNext):
                case nameof(UserControlViewModelBase.HaveChanges):
                    CanNext = page.CanNext && page.IsReady;
                    // Pages after a page that is not ready, or whose choices changed, must not be
                    // reached from the menu until they are built again.
                    if (!page.IsReady || page.HaveChanges)
                        MenueVM.DisableRange(OpenViewModels.IndexOf(page) + 1, OpenViewModels.Count);
                    else
                        MenueVM.EnableAll();
                    break;
                case nameof(UserControlViewModelBase.InformationText):
                    InformationIcoVisibility = page.HaveInformation;
                    SelectedOpenViewModel_InformationTextChanged();
                    break;
                case nameof(UserControlViewModelBase.UseCreate):
                    CreateVisibility = page.UseCreate;
                    break;
            }
        }

        protected virtual void SelectedOpenViewModel_InformationTextChanged()
        {
            InfoText = SelectedOpenViewModel?.InformationText ?? string.Empty;
        }

        /// <summary>
        /// Moves the view to the page.
        /// </summary>
        protected void Goto(int index, double duration)
        {
            GotoRequested?.Invoke(this, new IntEventArg(index));
        }

        #endregion
    }
}
