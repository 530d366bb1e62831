using System;
using Privalix.TwinCAT.TypeSystem;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Analytics.Engine
{
    /// <summary>
    /// Abstract base class for all Analytics module members.
    /// </summary>
    public abstract class ModuleMember : VariableBase, IDisposable
    {
        #region Internal constants
        /// <summary>
        /// These property names are compared exactly and case-sensitively in AddProperty; a
        /// differently cased name on the symbol is ignored.
        /// </summary>
        internal const string _WBC_USAGE = "WBC_Usage";
        internal const string _WBC_USAGE_SHOW = "Show";
        internal const string _WBC_USAGE_OPTIONAL = "Optional";
        internal const string _WBC_USAGE_PROPERTY = "Property";
        internal const string _WBC_CATEGORY = "WBC_Category";
        internal const string _WBC_RELATED = "WBC_Related";
        internal const string _WBC_EVENTTYPE = "WBC_Eventtype";
        internal const string _WBC_DISPLAYPREFIX = "WBC_DisplayPrefix";
        internal const string _WBC_SCOPERELATED = "WBC_ScopeRelated";
        internal const string _WBC_SIZERELATIONPARAMETER = "WBC_SizeRelationParameter";
        internal const string _WBC_NEEDDISCONNECT = "WBC_NeedDisconnect";
        internal const string _WBC_ADDITIONALSIZE = "WBC_AdditionalSize";
        #endregion

        #region Private members

        //Tc External symbol.
        private ITcSymbol _symbol;
        private string _displayname = null;
        private string _symbolName;
        private string _symbolShortName;

        //Tc Distinct module properties.
        private bool _useInWorkbench = false;
        private bool _showAsProperty = false;
        private bool _optinalVariable = false;
        private string _parameterCategory = null;
        private string _parameterRelated = null;
        private string _analyticsEventtype = null;
        private string _parameterDisplayPrefix = null;
        /// <summary>
        /// Starts as an empty string rather than null, so it reads non-null unless a
        /// WBC_ScopeRelated property assigns another value.
        /// </summary>
        private string _parameterScopeRelated = ""; //not null
        private string _sizeRelationParameter = null;
        private bool _needDisconnect = false;
        private uint _additionalSize = 0;
        private int _dynamicIndx = -1;
        #endregion

        #region Propected members
        /// <summary>
        /// Represents the weak data area object
        /// </summary>
        private ITcDataArea _dataArea;

        /// <summary>
        /// Gets the module specific properties.
        /// </summary>
        protected abstract ITcModulePropertyCollection Properties { get; }
        #endregion

        /// <summary>
        /// When set, ReadValue returns null and WriteValue and WriteSubValue do nothing.
        /// </summary>
        internal bool IsOrphan;

        /// <summary>
        /// Properties are collected in a fixed order: module Properties, the symbol type's
        /// properties, props, then typeProps. AddProperty overwrites, so for a repeated name the
        /// last collection wins. Properties is read before the derived constructor body runs, so an
        /// override must not depend on state set there.
        /// </summary>
        internal ModuleMember(string nameSpace,
            ITcSymbol symbol,
            LinkMode linkType, 
            ITcDataArea dataArea = null,
            int dynamicIndex = -1,
            ITcModulePropertyCollection props = null, 
            ITcPropertyCollection typeProps=null): base (linkType)
        {
            _symbol = symbol;
            _symbolName = symbol.Name;
            _symbolShortName = symbol.ShortName;
            Name = _symbolName;
            if (symbol.DisplayName != null)
                Title = symbol.DisplayName.Text;
            
            //Evaluate comment
            Comment = Name;
            if (symbol.Comment != null)
                Comment = symbol.Comment.Text;

            //Evaluate User Interface Name 
            if (symbol.DisplayName != null)
                _displayname = symbol.DisplayName.Text;

            ///Collect module specific properties.
            if(Properties != null)
            {
                foreach (ITcModuleProperty property in Properties)
                    AddProperty(property.Name, property.Value);
            }

            ///Collect  type specific properties.
            if (symbol.Type.Properties != null)
            {
                foreach (ITcProperty property in symbol.Type.Properties)
                {
                    AddProperty(property.Name, property.Value);
                }
            }

            ///Collect properties
            if (props != null)
            {
                foreach (ITcModuleProperty property in props)
                {
                    AddProperty(property.Name, property.Value);
                }
            }

            ///Collect properties
            if (typeProps != null)
            {
                foreach (ITcProperty property in typeProps)
                {
                    AddProperty(property.Name, property.Value);
                }
            }

            // -1 marks a member outside a dynamic DataScope; see IsDynamic.
            _dynamicIndx = dynamicIndex;
            _dataArea = dataArea;
        }

        /// <summary>
        /// Add property to module member.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        private void AddProperty(string name, string value)
        {
            // Unknown names are ignored. WBC_Usage sets all three flags at once, so a later
            // WBC_Usage fully replaces an earlier one. "Show" sets UseInWorkbench only. "Optional"
            // sets both OptionalVariable and UseInWorkbench. "Property" sets ShowAsProperty only.
            // Any other value clears all three.
            if (name == _WBC_USAGE)
            {
                _optinalVariable = (value == _WBC_USAGE_OPTIONAL);
                _useInWorkbench =
                    (value == _WBC_USAGE_SHOW)
                    ||
                    (value == _WBC_USAGE_OPTIONAL);
                _showAsProperty = (value == _WBC_USAGE_PROPERTY);
                return;
            }
            if (name == _WBC_CATEGORY)
            {
                _parameterCategory = value;
                return;
            }
            if (name == _WBC_RELATED)
            {
                _parameterRelated = value;
                return;
            }
            if (name == _WBC_EVENTTYPE)
            {
                _analyticsEventtype = value;
                return;
            }
            if (name == _WBC_DISPLAYPREFIX)
            {
                _parameterDisplayPrefix = value;
                return;
            }
            if (name == _WBC_SCOPERELATED)
            {
                _parameterScopeRelated = value;
                return;
            }
            if (name == _WBC_SIZERELATIONPARAMETER)
            {
                _sizeRelationParameter = value;
                return;
            }
            if (name == _WBC_ADDITIONALSIZE)
            {
                // uint.Parse throws for non-numeric, negative or out-of-range text, and the
                // exception leaves the constructor.
                _additionalSize = uint.Parse(value);
                return;
            }
            if (name == _WBC_NEEDDISCONNECT)
            {
                // Matched case-insensitively, so "True" and "TRUE" count; any other text gives
                // false.
                _needDisconnect = value.ToLower().Equals("true");
                return;
            }
        }

        #region internal methods

        internal ITcSymbol Symbol
        {
            get { return _symbol; }
        }

        /// <summary>
        /// Set dynamic sub symbol
        /// </summary>
        /// <param name="symbol"></param>
        internal void SetDynamicSymbol(ITcSymbol symbol)
        {
            // A null symbol is stored, but SymbolName and SymbolShortName keep the previous
            // symbol's names.
            _symbol = symbol;
            if (symbol == null)
                return;
            _symbolName = symbol.Name;
            _symbolShortName = symbol.ShortName;
        }
        #endregion


        #region Property overrides

        /// <summary>
        /// Gets instance type name.
        /// </summary>
        public override string TypeName
        {
            get
            {
                // Reads through the current symbol, so the result follows SetDynamicSymbol. The
                // setter always throws.
                return _symbol.Type.Name;
            }
            set { throw new AnalyticsEngineException("Invalid Operation."); }
        }

        /// <summary>
        /// Gets instance size in bytes.
        /// </summary>
        public override long ByteSize
        {
            get
            {
                return _symbol.Type.GetByteSize(default(TcTarget));
            }
            set { throw new AnalyticsEngineException("Invalid Operation."); }
        }

        /// <summary>
        /// Gets the UI name of the instance.
        /// </summary>
        public string DisplayName
        {
            get { return _displayname; }
            protected set { _displayname = value; }
        }

        /// <summary>
        /// Gets the symbol name of the instance.
        /// </summary>
        public string SymbolName
        {
            get { return _symbolName; }
            set { throw new AnalyticsEngineException("Invalid Operation."); }
        }

        /// <summary>
        /// Gets the typeShort symbolname of the instance.
        /// </summary>
        public string SymbolShortName
        {
            get { return _symbolShortName; }
            set { throw new AnalyticsEngineException("Invalid Operation."); }
        }

        /// <summary>
        /// Gets the whether this instance variable should
        /// be referred by WorkbenchControl models. 
        /// </summary>
        public bool UseInWorkbench
        {
            get { return _useInWorkbench; }
        }


        /// <summary>
        /// Gets the whether this instance variable should be
        /// consumed as a workbench property control model. 
        /// </summary>
        public bool ShowAsProperty
        {
            get { return _showAsProperty; }
        }

        /// <summary>
        /// Gets the status wether adding variable to test "OK".
        /// </summary>
        public bool OptionalVariable
        {
            get { return _optinalVariable; }
        }


        /// <summary>
        /// <para>
        /// Gets a freeform string describing the 
        /// category/group this variable belongs to. The
        /// workbench will try to group variables that have
        /// the same category string into a common container
        /// within the parameters control.
        /// </para>
        /// <para>
        /// Example:
        /// </para>
        /// <para>
        /// if module has Parameters with WBC_USAGE = "Control",
        /// and WBC_CATEGORY = "Limits", the workbench
        /// will create a parameters popup panel named
        /// "Limits" containing all parameters with 
        /// WBC_USAGE = "Control" and WBC_CATEGORY="Limits".
        /// </para>
        /// </summary>
        public string ParameterCategory
        {
            get { return _parameterCategory; }
        }

        /// <summary>
        /// Gets a freeform string describing
        /// a variable dependency. This information is
        /// used to highlight and group variables within
        /// the parameter control that carry the same
        /// string.
        /// </summary>
        public string ParameterRelated
        {
            get { return _parameterRelated; }
        }

        /// <summary>
        /// Gets the Analytics event type of
        /// this variable instance
        /// </summary>
        public string AnalyticsEventtype
        {
            get { return _analyticsEventtype; }
        }

        /// <summary>
        /// Gets a freeform string that the
        /// Workbench will append to the user displayable
        /// name when presenting this variable.
        /// </summary>
        public string ParameterDisplayPrefix
        {
            get { return _parameterDisplayPrefix; }
        }

        /// <summary>
        /// Gets the Size relationship of the DataScope.
        /// </summary>
        public string SizeRelationParameter
        {
            get { return _sizeRelationParameter; }
        }

        /// <summary>
        /// Gets the disconnect status of the data scope.
        /// </summary>
        public bool NeedDisconnect
        {
            get { return _needDisconnect; }
        }

        #endregion

        #region API

        /// <summary>
        /// <para>
        /// Returns a freeform string describing the 
        /// category/group this variable belongs to.
        /// </para> 
        /// </summary>
        public override string Category 
        {
            get { return ParameterCategory; }
        }

        /// <summary>
        /// <para>
        /// Returns a freeform string describing the 
        /// scope where the member is related.
        /// </para> 
        /// </summary>
        public string ParameterScopeRelated
        {
            get { return _parameterScopeRelated; }
        }

        /// <summary>
        /// Gets or sets the additional size defined in number of 
        /// module samples in dynamic DataScope elements.
        /// </summary>
        public uint AdditionalSize
        {
            get
            {
                return _additionalSize;
            }
            set
            {
                _additionalSize = value;
            }
        }

        /// <summary>
        /// returns the parent data area.
        /// </summary>
        public virtual ITcDataArea DataArea
        {
            get
            {
                return _dataArea;
            }
        }

        /// <summary>
        /// Read the variables value
        /// </summary>
        /// <returns></returns>
        public override object ReadValue()
        {
            // A null result may also mean the member is disposed or orphaned, not only that the
            // value is null.
            if (this.disposed) return null;
            if (this.IsOrphan) return null;
            DynamicValue _tmp = new DynamicValue(_symbol.GetValue(tcVALUEINST.TCVALUEINST_VALUE));
            return _tmp.GetValueObject();
        }

        /// <summary>
        /// Raised when the symbol instance shall write a value.
        /// </summary>
        public event EventHandler<ValueEventArgs> OnWriteValue;

        /// <summary>
        /// Write the complete value, providing a string in 
        /// decimal format.
        /// </summary>
        /// <param name="data"></param>
        public virtual void WriteValue(string data)
        {
            if (this.disposed) return;
            if (this.IsOrphan) return;
            try
            {
                // DynamicValue converts the text first. When it returns an array, the bytes are
                // stored as raw data; otherwise the value parses the string itself.
                ITcValue _value = _symbol.GetValue(tcVALUEINST.TCVALUEINST_VALUE);
                DynamicValue _tmp = new DynamicValue(_value);
                Array _rslt = _tmp.SetValueString(data);
                if (_rslt != null)
                    _value.Data = (byte[])_rslt;
                else
                    _value.SetValueString(data);
                
                // Raised only after the write succeeded. Any exception from the conversion, the
                // cast or a handler goes to Errorhandler instead of the caller.
                if (OnWriteValue != null)
                    OnWriteValue(this, new ValueEventArgs(_value));

            }
            catch (Exception _exc)
            {
                Errorhandler(_exc);
            }
        }

        /// <summary>
        /// Write the value of an component index.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="idx"></param>
        public virtual void WriteSubValue(string data, int idx)
        {
            if (this.disposed) return;
            if (this.IsOrphan) return;
            try
            {
                ITcValue _value = _symbol.GetValue(tcVALUEINST.TCVALUEINST_VALUE);
                // An idx outside SubValues throws, and Errorhandler receives that exception.
                ITcValue _subvalue = _value.SubValues[idx];
                DynamicValue _tmp = new DynamicValue(_subvalue);
                Array _rslt = _tmp.SetValueString(data);
                if (_rslt != null)
                    _subvalue.Data = (byte[])_rslt;
                else
                    _subvalue.SetValueString(data);

                // Handlers receive the whole parent value, not only the changed sub value.
                if (OnWriteValue != null)
                    OnWriteValue(this, new ValueEventArgs(_value));

            }
            catch (Exception _exc)
            {
                Errorhandler(_exc);
            }
        }

        /// <summary>
        /// Gets whether the local data area should not be submitted to code creation.
        /// </summary>
        public virtual bool DisableCodegeneration
        {
            get
            {
                // True only when the root symbol is a data area whose flags include the NO_CODEGEN
                // bit; any other root gives false.
                ITcDataArea _ds = this.Symbol.RootSymbol as ITcDataArea;
                return _ds != null && ((_ds.Flags & TcDataAreaFlags.TCDFL_NO_CODEGEN) == TcDataAreaFlags.TCDFL_NO_CODEGEN);
            }
        }

        /// <summary>
        /// ADS Index Offset of this DataScope member variable.
        /// </summary>
        public uint Pid
        {
            get
            {
                // The symbol's own index offset is used first, then its parent's. uint.MaxValue
                // means neither is an ADS symbol.
                if (Symbol is ITcAdsSymbol)
                    return ((ITcAdsSymbol)Symbol).IndexOffset;
                if (Symbol.ParentSymbol is ITcAdsSymbol)
                    return ((ITcAdsSymbol)Symbol.ParentSymbol).IndexOffset;
                return uint.MaxValue;
            }
        }
        /// <summary>
        /// The dynamic index of a dynamical DataScope member variable.
        /// Returns -1 if this member doesn't belong to a dynamical DataScope.
        /// </summary>
        public int DynamicIndex
        {
            get { return _dynamicIndx; }
        }

        /// <summary>
        /// Returns whether this member resides a dynamic DataScope.
        /// </summary>
        public bool IsDynamic
        {
            // A member also counts as dynamic when it has a size relation parameter, even with
            // DynamicIndex at -1.
            get { return (_dynamicIndx>= 0) || !String.IsNullOrEmpty(SizeRelationParameter);}
        }

        /// <summary>
        /// Gets if instance was disposed
        /// </summary>
        public bool Disposed
        {
            get { return disposed; }
        }

        /// <summary>
        /// Perform a cleanup on this instance. 
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the symbol reference is dropped; the data area reference is kept. The finalizer
            // path (disposing false) touches no references. The flag is set on every call, so
            // repeat calls do nothing more.
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (_symbol != null)
                        _symbol = null;
                }
            }
            disposed = true;
        }
        /// <summary>
        /// Implementation of the destructor.
        /// </summary>
        ~ModuleMember()
        {
            Dispose(false);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Comman dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Dispose already ran, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Data

        /// <summary>
        /// Protected disposed status indicator.
        /// </summary>
        protected bool disposed = false;
        #endregion
    }
}
