/*
 * Tree of channel entries with tri-state selection. Leaves hold their own IsSelected. Containers
 * derive theirs from their children: all true gives true, all false gives false, and mixed
 * children or any null child gives null. Setting a container to true or false pushes that value
 * down to every child, while child changes bubble up through IsSelectedChanged.
 * GetSelectedChannels walks the tree and collects the SymbolName of each leaf whose selection is
 * exactly true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.Measurement.Scope.Control
{
    public class Channels_VM : ModelBase
    {
        private string _ShortName;
        private bool _IsContainer;
        private bool? _IsSelected;
        private ObservableCollection<Channels_VM> _SubSymbols;
        private ICommand _ClickCommand;

        /// <summary>
        /// Container constructor. It starts as selected, and each accepted child recomputes the
        /// state; e.g. adding a true child and then a false child gives true, then null. With no
        /// accepted children no recompute happens and IsSelected stays true.
        /// </summary>
        public Channels_VM(string SymbolName, string ShortName, IEnumerable<Channels_VM> SubSymbols)
            :this(SymbolName, ShortName, true, true)
        {
            foreach(var subSymbol in SubSymbols)
            {
                this.AddSubSymbol(subSymbol);
            }
        }

        /// <summary>
        /// Leaf constructor; the display name equals the symbol name.
        /// </summary>
        public Channels_VM(string Name, bool? IsSelected)
            : this(Name, Name, false, IsSelected)
        {

        }

        public Channels_VM(string SymbolName, string ShortName, bool IsContainer, bool? IsSelected)
        {
            // Created first because the IsSelected setter below iterates SubSymbols.
            this.SubSymbols = new ObservableCollection<Channels_VM>();

            this.SymbolName = SymbolName;
            this.ShortName = ShortName;
            this.IsContainer = IsContainer;
            this.IsSelected = IsSelected;
        }

        /// <summary>
        /// Set only here; it is the identifier returned by GetSelectedChannels.
        /// </summary>
        public string SymbolName { get; }

        public string ShortName
        {
            get { return this._ShortName; }
            set
            {
                if (this._ShortName != value)
                {
                    this._ShortName = value;
                    this.OnShortNameChanged();
                }
            }
        }

        private void OnShortNameChanged()
        {
            this.RaisePropertyChanged("ShortName");
        }

        public bool IsContainer
        {
            get { return this._IsContainer; }
            set
            {
                if (this._IsContainer != value)
                {
                    this._IsContainer = value;
                    this.OnIsContainerChanged();
                }
            }
        }

        private void OnIsContainerChanged()
        {
            this.RaisePropertyChanged("IsContainer");
        }

        public bool? IsSelected
        {
            get { return this._IsSelected; }
            set
            {
                // Raising only on a real change ends the parent-child cascade: writing a child's
                // current value triggers nothing.
                if (this._IsSelected != value)
                {
                    this._IsSelected = value;
                    this.OnIsSelectedChanged();
                }
            }
        }

        /// <summary>
        /// Fires on every real change, including values pushed down from a parent.
        /// </summary>
        public event EventHandler IsSelectedChanged;

        private void OnIsSelectedChanged()
        {
            this.RaisePropertyChanged("IsSelected");

            // The event is raised before children are updated, so a parent recomputes with this
            // node's new value.
            this.IsSelectedChanged?.Invoke(this, EventArgs.Empty);

            // A null (mixed) state is never pushed down, so children keep their individual values.
            if (this.IsSelected != null)
            {
                foreach (var subsymbol in this.SubSymbols)
                {
                    // Detaching stops each child write from recomputing this node mid-loop. For
                    // example, when going from true to false with children [true,true], the first
                    // write would leave the children mixed and turn this node null, breaking the
                    // cascade.
                    subsymbol.IsSelectedChanged -= this.SubSymbol_IsSelectedChanged;
                    subsymbol.IsSelected = this.IsSelected;
                    subsymbol.IsSelectedChanged += this.SubSymbol_IsSelectedChanged;
                }
            }
        }

        public ObservableCollection<Channels_VM> SubSymbols
        {
            get { return this._SubSymbols; }
            set
            {
                if (this._SubSymbols != value)
                {
                    this._SubSymbols = value;
                    this.OnSubSymbolsChanged();
                }
            }
        }

        private void OnSubSymbolsChanged()
        {
            this.RaisePropertyChanged("SubSymbols");
        }

        public ICommand ClickCommand
        {
            get
            {
                if (this._ClickCommand == null)
                {
                    this._ClickCommand = new RelayCommand(this.OnClickCommand);
                }

                return this._ClickCommand;
            }
        }

        private void OnClickCommand(object args)
        {
            // Toggles true to false and false to true; null becomes true because !null is null and
            // ?? supplies true.
            this.IsSelected = !this.IsSelected ?? true;
        }

        /// <summary>
        /// This method adds a new SubSymbol if the given symbol is not a containder or if it has already some SubSymbol.
        /// In order to avoid "empty" containders (ex. faulty library implementation)
        /// </summary>
        /// <param name="SubSymbol"></param>
        public void AddSubSymbol(Channels_VM SubSymbol)
        {
            // Containers without children are silently dropped.
            if (!SubSymbol.IsContainer || SubSymbol.SubSymbols.Count>0)
            {
                this._AddSubSymbol(SubSymbol);
            }
        }

        private void _AddSubSymbol(Channels_VM subSymbol)
        {
            // Subscribed before adding so later child changes keep this node's state current.
            subSymbol.IsSelectedChanged += this.SubSymbol_IsSelectedChanged;
            this.SubSymbols.Add(subSymbol);

            this.UpdateSelection();
        }

        private void SubSymbol_IsSelectedChanged(object sender, EventArgs e)
        {
            this.UpdateSelection();
        }

        private void UpdateSelection()
        {
            this.IsSelected = this._UpdateSelection();
        }

        /// <summary>
        /// Returns null on the first null child or as soon as both true and false are seen.
        /// Otherwise it returns true if any child was selected, and false if all were unselected or
        /// there are none; e.g. [true,true,false] returns null at the third child.
        /// </summary>
        private bool? _UpdateSelection()
        {
            bool exists_Selected = false;
            bool exists_Unselected = false;

            foreach(var subSymbol in this.SubSymbols)
            {
                if (subSymbol.IsSelected == null)
                {
                    return null;
                }
                else if (subSymbol.IsSelected.Value)
                {
                    if (exists_Unselected)
                    {
                        return null;
                    }
                    exists_Selected = true;
                }
                else
                {
                    if(exists_Selected)
                    {
                        return null;
                    }
                    exists_Unselected = true;
                }
            }

            return exists_Selected;
        }

        public IEnumerable<string> GetSelectedChannels()
        {
            List<string> returnValue = new List<string>();

            // A container ignores its own IsSelected and collects from its children depth-first,
            // in SubSymbols order.
            if(this.IsContainer)
            {
                foreach(var subSymbol in this.SubSymbols)
                {
                    returnValue.AddRange(subSymbol.GetSelectedChannels());
                }
            }
            else
            {
                if(this.IsSelected == true)
                {
                    returnValue.Add(this.SymbolName);
                }
            }

            return returnValue;
        }
    }
}
