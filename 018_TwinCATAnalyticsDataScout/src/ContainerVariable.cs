/*
 * Models a variable node that owns an ordered, observable list of child variables, exposed only as
 * a read-only view, for struct or array values in a variable tree. Structural comparisons treat
 * two containers as matching when they have the same child count and each child here matches some
 * child there. DistinctStructNames walks the tree bottom-up and gives structurally equal non-array
 * structs one shared struct name, using a dictionary the caller owns. StructName changes pass a
 * validation hook and are recorded as undoable commands. Copying goes through _SetCopy, and
 * _flatCopy lets CloneDisplayable rebuild the children itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Analytics.DataScout
{
    public class ContainerVariable : Variable
    {
        /// <summary>
        /// Field initializers run before the base constructor, so this list already exists while
        /// the base constructor runs. The copy constructor keeps this instance and only wraps it.
        /// </summary>
        private ObservableCollection<Variable> _subVariables = new ObservableCollection<Variable>();
        private ReadOnlyObservableCollection<Variable> _readOnlySubVariables;
        /// <summary>
        /// When true, _SetCopy copies StructName and IsArray but does not clone children.
        /// </summary>
        private bool _flatCopy;

        public ContainerVariable()
            :base(null, null, 0)
        {
            // Replaces the initializer's list, so the read-only wrapper must be built after it; a
            // wrapper over the discarded list would never show later additions.
            this._subVariables = new ObservableCollection<Variable>();
            this._readOnlySubVariables = new ReadOnlyObservableCollection<Variable>(this._subVariables);
        }

        public ContainerVariable(string name, DataType dataType)
            :this(name, dataType, "", 0, false)
        {

        }

        public ContainerVariable(string name, DataType dataType, string structName, uint stringLength)
            :this(name, dataType, structName, stringLength, false)
        {
        }

        public ContainerVariable(string name, DataType dataType, string structName)
            : this(name, dataType, structName, 0, false)
        {
        }

        public ContainerVariable(string name, DataType dataType, string structName, uint stringLength, bool isArray)
            :base(name, dataType, stringLength)
        {
            this._subVariables = new ObservableCollection<Variable>();
            this._readOnlySubVariables = new ReadOnlyObservableCollection<Variable>(this._subVariables);
            this.StructName = structName;
            // IsArray has no setter; only the constructors and _SetCopy assign it.
            this._isArray = isArray;
        }

        public ContainerVariable(string name, DataType dataType, string structName, bool isArray)
            :this(name, dataType, structName, 0, isArray)
        {
        }

        public ContainerVariable(ContainerVariable org) : base((Variable)org)
        {
            this._readOnlySubVariables = new ReadOnlyObservableCollection<Variable>(this._subVariables);
        }

        /// <summary>
        /// A live view over _subVariables; children change only through AddVariable, RemoveVariable
        /// or AddMember, which derived classes can override.
        /// </summary>
        public ReadOnlyObservableCollection<Variable> SubVariables
        {
            get { return this._readOnlySubVariables; }
        }

        
        #region IsArray
        bool _isArray;

        public bool IsArray
        {
            get { return this._isArray; }
        }
        #endregion

        #region StructName

        string _structName;


        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("StructName")]
        [Description(@"")]
        [Category("Misc")]
        public string StructName
        {
            get { return this._structName; }
            set
            {
                // Setting the current value again does nothing and records no command. The command
                // title puts the new value before the old one.
                if (this._structName != value)
                {
                    MeasurementCommand preExecutedCommand = new MeasurementCommand(string.Format("{0}.StructName <{1}->{2}>", this.Title, value, this._structName), this.Namespace);

                    // If validation cancels, nothing changes and no command is recorded.
                    if (OnStructNameValidating(value))
                    {
                        preExecutedCommand.PreValue = this._structName;
                        preExecutedCommand.SetValue = value;
                        // Undo and redo each raise both the changing and changed notifications, as
                        // a direct set does.
                        preExecutedCommand.UndoAction = (preVal) =>
                        {
                            this.OnBeforeStructNameChanged();
                            this._structName = (string)preVal;
                            this.OnStructNameChanged();
                        };

                        preExecutedCommand.RedoAction = (setVal) =>
                        {
                            this.OnBeforeStructNameChanged();
                            this._structName = (string)setVal;
                            this.OnStructNameChanged();
                        };

                        // On the first assignment from null, no changing notification is raised,
                        // but the changed notification still is.
                        if (this._structName != null)
                        {
                            this.OnBeforeStructNameChanged();
                        }
                        this._structName = value;
                        this.OnStructNameChanged();
                        // The command is appended after the value is already applied, so the
                        // manager receives a command that has already run.
                        UndoRedoManager.Instance.Append(preExecutedCommand);
                    }
                }
            }
        }

        /// <summary>
        /// Handlers of StructNameValidating run first and may set Cancel. The name is then
        /// normalized; if normalizing alters it, this set is cancelled and the setter is re-entered
        /// with the normalized name, which validates again. The method returns false when any
        /// handler cancelled or the name was rewritten.
        /// </summary>
        protected internal virtual bool OnStructNameValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            this.StructNameValidating?.Invoke(this, e);
            string newValue = value;
            TrackEditorHelper.CheckNameValidity(ref newValue);
            if (newValue != value)
            {
                e.Cancel = true;
                this.StructName = newValue;
            }
            return (!e.Cancel);
        }

        public event System.EventHandler<ValidatingEventArgs> StructNameValidating;

        protected internal virtual void OnBeforeStructNameChanged()
        {
            this.RaisePropertyChanging("StructName");
        }

        public event System.EventHandler StructNameChanged;

        protected internal virtual void OnStructNameChanged()
        {
            this.StructNameChanged?.Invoke(this, System.EventArgs.Empty);
            this.RaisePropertyChanged("StructName", true);
        }
        #endregion

        /// <summary>
        /// Adds without any null or duplicate check, so the same variable can appear twice.
        /// </summary>
        public virtual void AddVariable(Variable variable)
        {
            this._subVariables.Add(variable);
        }

        /// <summary>
        /// Removing a variable that is not a child leaves the list unchanged.
        /// </summary>
        public virtual void RemoveVariable(Variable variable)
        {
            if (this._subVariables.Contains(variable))
            {
                this._subVariables.Remove(variable);
            }
        }

        /// <summary>
        /// Requires equal counts; then each child must match at least one candidate, tested as
        /// candidate.EqualShort(child). Matching is not one-to-one: children {A, A2} against
        /// candidates {A, B} give true when A2 matches A, even though B matches nothing.
        /// </summary>
        public bool EqualShort(IEnumerable<Variable> variables)
        {
            if (SubVariables.Count == variables.Count())
            {
                foreach(var sub in SubVariables)
                {
                    if (!variables.Any(x => x.EqualShort(sub)))
                    { return false; }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Children are handled first, so nested structs are registered before their parent
        /// compares its own child list.
        /// </summary>
        public void DistinctStructNames(ref Dictionary<string, IEnumerable<Variable>> structures)
        {
            foreach (var cnt in SubVariables.OfType<ContainerVariable>())
            {
                cnt.DistinctStructNames(ref structures);
            }

            // Only non-array struct-typed containers receive a name; arrays and other types just
            // pass the recursion through.
            if (!this.IsArray && this.DataType == TypeManager.Instance.GetStructType())
            {
                foreach (var struc in structures)
                {
                    // The first registered entry with matching children wins, and its key
                    // overwrites StructName through the undo-recording setter. Example: siblings
                    // p1 and p2 with equal child lists and no StructName: p1 registers "p1", then
                    // p2 finds that entry and also becomes "p1".
                    if (EqualShort(struc.Value))
                    {
                        this.StructName = struc.Key;
                        return;
                    }
                }
                // An existing StructName is kept as the candidate; only a null name falls back to
                // the variable's Name.
                if (this.StructName == null)
                {
                    this.StructName = this.Name;
                }
                string newStructName = StructName;
                // Adjusts the candidate name against the keys already in the dictionary before it
                // is registered.
                TrackEditorHelper.CheckNameValidity(structures.Keys, ref newStructName);
                if (newStructName != StructName)
                {
                    StructName = newStructName;
                }
                // Stores a snapshot list of the children, so later changes to this container do
                // not change the registered entry.
                structures.Add(this.StructName, this.SubVariables.ToList());
            }
        }

        #region Equals
        /// <summary>
        /// Same shape rule as the list overload, but the comparison runs as
        /// child.EqualShort(candidate). A non-container argument always gives false.
        /// </summary>
        public override bool EqualShort(Variable compare)
        {
            if (compare is ContainerVariable cont &&
                cont.SubVariables.Count == SubVariables.Count)
            {
                foreach (var refSubVar in SubVariables)
                {
                    if (!cont.SubVariables.Any(x => refSubVar.EqualShort(x)))
                    { return false; }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same counting and any-match rule, delegating to each child's EqualContains.
        /// </summary>
        public override bool EqualContains(Variable compare)
        {
            if (compare is ContainerVariable cont &&
                cont.SubVariables.Count == SubVariables.Count)
            {
                foreach (var refSubVar in SubVariables)
                {
                    if (!cont.SubVariables.Any(x => refSubVar.EqualContains(x)))
                    { return false; }
                }
                return true;
            }
            return false;
        }

        public override bool SimilarContains(Variable compare)
        {
            if (compare is ContainerVariable cont &&
                cont.SubVariables.Count == SubVariables.Count)
            {
                foreach (var refSubVar in SubVariables)
                {
                    if (!cont.SubVariables.Any(x => refSubVar.SimilarContains(x)))
                    { return false; }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Searches depth-first through the children and returns the first non-null result. The
        /// container itself is never returned, and it returns null when there are no children.
        /// </summary>
        public override Variable FindSimilar(Variable compare)
        {
            Variable found = null;
            if (found == null)
            {
                foreach (var sub in this.SubVariables)
                {
                    found = sub.FindSimilar(compare);
                    if (found != null)
                    { break; }
                }
            }
            return found;
        }

        /// <summary>
        /// True if the base check succeeds or any child, at any depth, contains a string.
        /// </summary>
        public override bool ContainsString()
        {
            if (base.ContainsString())
            { return true; }
            foreach (var sub in this.SubVariables)
            {
                if (sub.ContainsString())
                { return true; }
            }
            return false;
        }
        #endregion

        #region IMeasurementMemberContainer
        /// <summary>
        /// Appends the children after the base's additional members, so they are exposed as members
        /// too.
        /// </summary>
        protected override IEnumerable<MeasurementMemberBase> GetAdditionalSubMember()
        {
            List<MeasurementMemberBase> subMember = new List<MeasurementMemberBase>(base.GetAdditionalSubMember());
            subMember.AddRange(SubVariables);
            return subMember;
        }

        /// <summary>
        /// Any member that is not a Variable throws WrongChildTypeException instead of being
        /// ignored.
        /// </summary>
        public override void AddMember(MeasurementMemberBase add)
        {
            if (add is Variable iVar)
            {
                this.AddVariable(iVar);
                return;
            }
            throw new TwinCAT.Measurement.Scope.API.WrongChildTypeException(this, add);
        }

        /// <summary>
        /// _flatCopy is set only around _SetCopy, so base data, StructName and IsArray are copied
        /// without deep clones. Each child is then added as its own displayable clone. Resetting
        /// the flag keeps later copies into this object deep.
        /// </summary>
        public override Variable CloneDisplayable()
        {
            var copy = new ContainerDisplayVariable();
            copy._flatCopy = true;
            copy._SetCopy(this);
            copy._flatCopy = false;
            foreach (var sub in SubVariables)
            {
                copy.AddVariable(sub.CloneDisplayable());
            }
            return copy;
        }
        #endregion

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is ContainerVariable iVar)
            {
                // Goes through the StructName setter, so the copy triggers validation,
                // notifications and an undo command.
                this.StructName = iVar.StructName;
                this._isArray = iVar.IsArray;
                if (!this._flatCopy)
                {
                    // Cloned children are appended to any already present; the list is not cleared
                    // first.
                    foreach (var sub in iVar.SubVariables)
                    {
                        this.AddVariable(sub.Clone() as Variable);
                    }
                }
            }
        }
    }
}
