/*
 * Models one OPC UA acquisition channel for the scope. It holds the server connection settings and
 * the description of a single OPC UA node, and turns them into a ChannelDescription. Every
 * editable value follows the same setter pattern. An equal value is ignored. Otherwise the
 * matching OnXValidating hook calls TryDisconnect and lets subscribers cancel, then
 * PropertyChanging is raised, the field is stored, the change events fire, and an undo/redo
 * command is appended. GetOPCAddress and GetOpcSymbol snapshot these fields for Description.
 * _SetCopy, HasSameTarget and GetFullName copy, compare and name channels using the same fields.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
	using System;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.ComponentModel;
	using TwinCAT.Measurement.ProjectBase;
	using TwinCAT.Scope2.Communications;
	using TwinCAT.Scope2.ScopeClient;

	/// <summary>1) Hand code class definition</summary>
	public class OpcAcquisition : Acquisition
	{
		/// <summary>
		/// Source code written into DataAccess.Source by the constructor. Description compares it
		/// back as an int, together with the OPCUA protocol, before it will build a channel.
		/// </summary>
		private const int OpcAcquisitionSource = 0x4000;

		/// <summary>
		/// Starts as an empty string, not null, so even the first BaseType assignment passes the
		/// setter's null check and raises PropertyChanging. _UserName below behaves the same way.
		/// </summary>
		private string _BaseType = string.Empty;
		private int _BitSize;
		/// <summary>
		/// String fields without an initializer start as null. Their setters raise PropertyChanging
		/// only when the value being replaced is non-null.
		/// </summary>
		private string _SymbolName;
		private string _OpcNamespaceName;
		private string _NodeClass;
		private string _NodeId;
		private string _SymbolPath;
		private bool _IsMatrix;
		private int _Dimensions;
		private string _EndPointName;
		private string _ServerURL;
		private string _SecurityPolicyUri;
		/// <summary>
		/// Holds the enum's default value until it is set directly or copied from user settings.
		/// </summary>
		private OpcUaIdentityType _IdentityType;
		private string _UserName = string.Empty;

		/// <summary>
		/// Sets the OPC UA access mode, format and default sample time first. User settings applied
		/// afterwards can then override any members they copy.
		/// </summary>
		public OpcAcquisition()
		{
			DataAccess.Source = (DataAccessMode.SourceType)OpcAcquisitionSource;
			DataAccess.Protocoll = DataAccessMode.ProtocollType.OPCUA;
			DataAccess.Format = DataAccessMode.FormatType.OpcUa;
			BaseSampleTime = 2500000;

			// With user settings on, the stored template is copied through _SetCopy. Its
			// assignments go through the public setters, so each differing value is validated and
			// recorded as an undo command.
			if (ScopeProjectBase.UseUserSettings)
			{
				_SetCopy(ScopeUserSettings.Instance.OpcAcquisition);
			}
			// Set after the user-settings copy, so a new OPC acquisition always leaves the
			// constructor not file-based and with an empty file path.
			IsFileBased = false;
			FilePath = string.Empty;
		}

		/// <summary>
		/// Delegates to the base copy constructor. No OPC-specific field is assigned in this body.
		/// </summary>
		public OpcAcquisition(OpcAcquisition acq) : base(acq)
		{
		}

		/// <summary>1) Hand code class definition</summary>
		public override ChannelDescription Description
		{
			// Besides building the result, the getter rewrites _variableSize for BIT channels on
			// every read. It throws when the access mode is not the OPC UA one.
			get
			{
				// For BIT channels the size is the number of bytes that hold Oversample bits,
				// rounded up. Oversample 10 gives 10/8 = 1 plus 1 for the remainder, so 2.
				// Oversample 16 gives exactly 2, and Oversample 0 gives 0. Other data types keep
				// _variableSize unchanged.
				if(DataType == Scope2DataType.BIT)
				{
					_variableSize = Oversample / 8;
					if(Oversample % 8 > 0)
						_variableSize++;
				}
				ChannelDescription result = null;
				// Only the source code set in the constructor combined with the OPCUA protocol is
				// accepted. Any other DataAccess combination throws, so the lines after this block
				// always work with a non-null result.
				if((int)DataAccess.Source == OpcAcquisitionSource
					&& DataAccess.Protocoll == DataAccessMode.ProtocollType.OPCUA)
				{
					// GetOPCAddress and GetOpcSymbol build fresh objects on each read, so the
					// description reflects the property values at the moment Description is read.
					result = new ChannelDescription(DataType, _variableSize,
						FileHandle, DataAccess, GetOPCAddress(), GetOpcSymbol(), ForceOversampling, Oversample,
						TimeOffset, ArrayLength);
				}
				else
					throw new Exception(String.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.OpcAcquisition_Description_DataAccessmode___0___not_supported_, DataAccess));

				// Save and compression options are assigned after construction because the
				// constructor call does not take them.
				result.SaveOption = SaveOption;
				result.CompressionMode = this.CompressionMode;
				// Only the first SavedExternalInformation sub-member is used. Without one,
				// ExternalFilePath keeps the ChannelDescription default.
				SavedExternalInformation info = SubMember.OfType<SavedExternalInformation>().FirstOrDefault();
				if(info != null)
				{
					result.ExternalFilePath = info.ExternalFilePath;
				}
				return result;
			}
		}

		/// <summary>0) Properties which are basically auto generated</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(true)]
		[ResourceDisplayNameAttribute("OpcAcquisition.BitSize")]
		[ResourceDescriptionAttribute("OpcAcquisition.BitSize")]
		[ResourceCategoryAttribute("Category.SymbolOpc")]
		public int BitSize
		{
			get
			{
				return this._BitSize;
			}
			set
			{
				// An equal value returns at once, so a no-op assignment runs no validation, raises
				// no events and adds no undo entry.
				if (this._BitSize != value)
				{
					// The label lists the new value before the old one. Changing 8 to 16 on a
					// channel titled Ch1 gives "Ch1.BitSize <16->8>". The command is built before
					// validation and is simply dropped if validation fails.
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.BitSize <{1}->{2}>",
						Title, value,
						this._BitSize), Namespace);

					// Validation may disconnect the channel. If disconnecting fails or a
					// subscriber cancels, the field, the events and the undo history all stay as
					// they were.
					if (OnBitSizeValidating(value))
					{
						cmd.PreValue = this._BitSize;
						cmd.SetValue = value;
						// Undo and redo reassign the field with the same change notifications but
						// bypass validation, so they never call TryDisconnect or raise
						// BitSizeValidating.
						cmd.UndoAction = (object preVal) =>
						{
							OnBeforeBitSizeChanged();
							this._BitSize = (int)preVal;
							OnBitSizeChanged();
						};
						cmd.RedoAction = (object setVal) =>
						{
							OnBeforeBitSizeChanged();
							this._BitSize = (int)setVal;
							OnBitSizeChanged();
						};

						// The order is changing notification, store, changed notification. The
						// command is appended only after the change is applied, so undo history
						// never holds an unapplied value.
						OnBeforeBitSizeChanged();
						this._BitSize = value;
						OnBitSizeChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Returns false without raising BitSizeValidating when TryDisconnect fails. Otherwise
		/// handlers see the proposed value and any handler may set Cancel to reject it.
		/// </summary>
		protected internal virtual bool OnBitSizeValidating(int value)
		{
			if (!TryDisconnect())
			{
				return false;
			}
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (this.BitSizeValidating != null)
			{
				this.BitSizeValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> BitSizeValidating;

		protected internal virtual void OnBeforeBitSizeChanged()
		{
			this.RaisePropertyChanging("BitSize");
		}
		public event EventHandler BitSizeChanged;

		/// <summary>
		/// Raises the property-specific BitSizeChanged event before the general property-changed
		/// notification.
		/// </summary>
		protected internal virtual void OnBitSizeChanged()
		{
			if (null != this.BitSizeChanged)
			{
				this.BitSizeChanged(this, EventArgs.Empty);
			}
			this.RaisePropertyChanged("BitSize", true);
		}

		/// <summary>0) Properties which are basically auto generated</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(true)]
		[ResourceDisplayNameAttribute("OpcAcquisition.SymbolName")]
		[ResourceDescriptionAttribute("OpcAcquisition.SymbolName")]
		[ResourceCategoryAttribute("Category.SymbolOpc")]
		public string SymbolName
		{
			get
			{
				return this._SymbolName;
			}
			set
			{
				// Same pattern as BitSize, but PropertyChanging is guarded by a null check on the
				// old value.
				if (this._SymbolName != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.SymbolName <{1}->{2}>",
						Title, value,
						this._SymbolName), Namespace);

					if (OnSymbolNameValidating(value))
					{
						cmd.PreValue = this._SymbolName;
						cmd.SetValue = value;
						cmd.UndoAction = (object preVal) =>
						{
							OnBeforeSymbolNameChanged();
							this._SymbolName = (string)preVal;
							OnSymbolNameChanged();
						};
						cmd.RedoAction = (object setVal) =>
						{
							OnBeforeSymbolNameChanged();
							this._SymbolName = (string)setVal;
							OnSymbolNameChanged();
						};

						// PropertyChanging is raised only when the old value is non-null. The
						// first assignment from null therefore produces PropertyChanged with no
						// preceding PropertyChanging, while undo and redo always raise both.
						if (null != this._SymbolName)
						{
							OnBeforeSymbolNameChanged();
						}
						this._SymbolName = value;
						OnSymbolNameChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// As with every validating hook here, a change needs TryDisconnect to succeed before
		/// subscribers are asked.
		/// </summary>
		protected internal virtual bool OnSymbolNameValidating(string value)
		{
			if (!TryDisconnect())
			{
				return false;
			}
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (this.SymbolNameValidating != null)
			{
				this.SymbolNameValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> SymbolNameValidating;

		protected internal virtual void OnBeforeSymbolNameChanged()
		{
			this.RaisePropertyChanging("SymbolName");
		}
		public event EventHandler SymbolNameChanged;

		/// <summary>
		/// GetFullName returns SymbolName, so besides the usual notifications a change also raises
		/// the full-name notification.
		/// </summary>
		protected internal virtual void OnSymbolNameChanged()
		{
			if (null != this.SymbolNameChanged)
			{
				this.SymbolNameChanged(this, EventArgs.Empty);
			}
			this.RaisePropertyChanged("SymbolName", true);
			// Raised after the SymbolName notifications, so listeners reading the full name
			// already see the new value.
			RaiseFullNameChanged();
		}

		/// <summary>0) Properties which are basically auto generated</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(true)]
		[ResourceDisplayNameAttribute("OpcAcquisition.OpcNamespaceName")]
		[ResourceDescriptionAttribute("OpcAcquisition.OpcNamespaceName")]
		[ResourceCategoryAttribute("Category.SymbolOpc")]
		public string OPCNamespaceName
		{
			get
			{
				return this._OpcNamespaceName;
			}
			set
			{
				// Same setter pattern as SymbolName, including the null-guarded PropertyChanging.
				// The stored value becomes NamespaceName in GetOpcSymbol.
				if (this._OpcNamespaceName != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.OPCNamespaceName <{1}->{2}>",
						Title, value,
						this._OpcNamespaceName), Namespace);

					if (OnOPCNamespaceNameValidating(value))
					{
						cmd.PreValue = this._OpcNamespaceName;
						cmd.SetValue = value;
						cmd.UndoAction = (object preVal) =>
						{
							OnBeforeOPCNamespaceNameChanged();
							this._OpcNamespaceName = (string)preVal;
							OnOPCNamespaceNameChanged();
						};
						cmd.RedoAction = (object setVal) =>
						{
							OnBeforeOPCNamespaceNameChanged();
							this._OpcNamespaceName = (string)setVal;
							OnOPCNamespaceNameChanged();
						};

						// A null old value skips PropertyChanging, as in the other string setters.
						if (null != this._OpcNamespaceName)
						{
							OnBeforeOPCNamespaceNameChanged();
						}
						this._OpcNamespaceName = value;
						OnOPCNamespaceNameChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnOPCNamespaceNameValidating(string value)
		{
			if (!TryDisconnect())
			{
				return false;
			}
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (this.OPCNamespaceNameValidating != null)
			{
				this.OPCNamespaceNameValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> OPCNamespaceNameValidating;

		protected internal virtual void OnBeforeOPCNamespaceNameChanged()
		{
			this.RaisePropertyChanging("OPCNamespaceName");
		}
		public event EventHandler OPCNamespaceNameChanged;

		protected internal virtual void OnOPCNamespaceNameChanged()
		{
			if (null != this.OPCNamespaceNameChanged)
			{
				this.OPCNamespaceNameChanged(this, EventArgs.Empty);
			}
			this.RaisePropertyChanged("OPCNamespaceName", true);
		}

		/// <summary>0) Properties which are basically auto generated</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(true)]
		[ResourceDisplayNameAttribute("OpcAcquisition.NodeClass")]
		[ResourceDescriptionAttribute("OpcAcquisition.NodeClass")]
		[ResourceCategoryAttribute("Category.SymbolOpc")]
		public string NodeClass
		{
			get
			{
				return this._NodeClass;
			}
			set
			{
				// Follows the shared setter pattern. The value is copied into the NodeClass of
				// each OpcSymbol built by GetOpcSymbol.
				if (this._NodeClass != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.NodeClass <{1}->{2}>",
						Title, value,
						this._NodeClass), Namespace);

					if (OnNodeClassValidating(value))
					{
						cmd.PreValue = this._NodeClass;
						cmd.SetValue = value;
						cmd.UndoAction = (object preVal) =>
						{
							OnBeforeNodeClassChanged();
							this._NodeClass = (string)preVal;
							OnNodeClassChanged();
						};
						cmd.RedoAction = (object setVal) =>
						{
							OnBeforeNodeClassChanged();
							this._NodeClass = (string)setVal;
							OnNodeClassChanged();
						};

						if (null != this._NodeClass)
						{
							OnBeforeNodeClassChanged();
						}
						this._NodeClass = value;
						OnNodeClassChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnNodeClassValidating(string value)
		{
			if (!TryDisconnect())
			{
				return false;
			}
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (this.NodeClassValidating != null)
			{
				this.NodeClassValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> NodeClassValidating;

		protected internal virtual void OnBeforeNodeClassChanged()
		{
			this.RaisePropertyChanging("NodeClass");
		}
		public event EventHandler NodeClassChanged;

		protected internal virtual void OnNodeClassChanged()
		{
			if (null != this.NodeClassChanged)
			{
				this.NodeClassChanged(this, EventArgs.Empty);
			}
			this.RaisePropertyChanged("NodeClass", true);
		}

		/// <summary>0) Properties which are basically auto generated</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(true)]
		[ResourceDisplayNameAttribute("OpcAcquisition.NodeId")]
		[ResourceDescriptionAttribute("OpcAcquisition.NodeId")]
		[ResourceCategoryAttribute("Category.SymbolOpc")]
		public string NodeID
		{
			get
			{
				return this._NodeId;
			}
			set
			{
				// Follows the shared setter pattern. The value becomes NodeId in GetOpcSymbol and
				// is one of the fields HasSameTarget requires to match.
				if (this._NodeId != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.NodeID <{1}->{2}>",
						Title, value,
						this._NodeId), Namespace);

					if (OnNodeIDValidating(value))
					{
						cmd.PreValue = this._NodeId;
						cmd.SetValue = value;
						cmd.UndoAction = (object preVal) =>
						{
							OnBeforeNodeIDChanged();
							this._NodeId = (string)preVal;
							OnNodeIDChanged();
						};
						cmd.RedoAction = (object setVal) =>
						{
							OnBeforeNodeIDChanged();
							this._NodeId = (string)setVal;
							OnNodeIDChanged();
						};

						if (null != this._NodeId)
						{
							OnBeforeNodeIDChanged();
						}
						this._NodeId = value;
						OnNodeIDChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnNodeIDValidating(string value)
		{
			if (!TryDisconnect())
			{
				return false;
			}
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (this.NodeIDValidating != null)
			{
				this.NodeIDValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> NodeIDValidating;

		protected internal virtual void OnBeforeNodeIDChanged()
		{
			this.RaisePropertyChanging("NodeID");
		}
		public event EventHandler NodeIDChanged;

		protected internal virtual void OnNodeIDChanged()
		{
			if (null != this.NodeIDChanged)
			{
				this.NodeIDChanged(this, EventArgs.Empty);
			}
			this.RaisePropertyChanged("NodeID", true);
		}

		/// <summary>0) Properties which are basically auto generated</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(true)]
		[ResourceDisplayNameAttribute("OpcAcquisition.SymbolPath")]
		[ResourceDescriptionAttribute("OpcAcquisition.SymbolPath")]
		[ResourceCategoryAttribute("Category.SymbolOpc")]
		public string SymbolPath
		{
			get
			{
				return this._SymbolPath;
			}
			set
			{
				// Follows the shared setter pattern. The value becomes the symbol's Path in
				// GetOpcSymbol.
				if (this._SymbolPath != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.SymbolPath <{1}->{2}>",
						Title, value,
						this._SymbolPath), Namespace);

					if (OnSymbolPathValidating(value))
					{
						cmd.PreValue = this._SymbolPath;
						cmd.SetValue = value;
						cmd.UndoAction = (object preVal) =>
						{
							OnBeforeSymbolPathChanged();
							this._SymbolPath = (string)preVal;
							OnSymbolPathChanged();
						};
						cmd.RedoAction = (object setVal) =>
						{
							OnBeforeSymbolPathChanged();
							this._SymbolPath = (string)setVal;
							OnSymbolPathChanged();
						};

						if (null != this._SymbolPath)
						{
							OnBeforeSymbolPathChanged();
						}
						this._SymbolPath = value;
						OnSymbolPathChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnSymbolPathValidating(string value)
		{
			if (!TryDisconnect())
			{
				return false;
			}
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (this.SymbolPathValidating != null)
			{
				this.SymbolPathValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> SymbolPathValidating;

		protected internal virtual void OnBeforeSymbolPathChanged()
		{
			this.RaisePropertyChanging("SymbolPath");
		}
		public event EventHandler SymbolPathChanged;

		protected internal virtual void OnSymbolPathChanged()
		{
			if (null != this.SymbolPathChanged)
			{
				this.SymbolPathChanged(this, EventArgs.Empty);
			}
			this.RaisePropertyChanged("SymbolPath", true);
		}

		/// <summary>0) Properties which are basically auto generated</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(false)]
		[ResourceDisplayNameAttribute("OpcAcquisition.BaseType")]
		[ResourceDescriptionAttribute("OpcAcquisition.BaseType")]
		[ResourceCategoryAttribute("Category.SymbolOpc")]
		public string BaseType
		{
			get
			{
				return this._BaseType;
			}
			set
			{
				// Follows the shared setter pattern. Because the field starts as an empty string
				// rather than null, PropertyChanging is raised unless a caller has stored null.
				if (this._BaseType != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.BaseType <{1}->{2}>",
						Title, value,
						this._BaseType), Namespace);

					if (OnBaseTypeValidating(value))
					{
						cmd.PreValue = this._BaseType;
						cmd.SetValue = value;
						cmd.UndoAction = (object preVal) =>
						{
							OnBeforeBaseTypeChanged();
							this._BaseType = (string)preVal;
							OnBaseTypeChanged();
						};
						cmd.RedoAction = (object setVal) =>
						{
							OnBeforeBaseTypeChanged();
							this._BaseType = (string)setVal;
							OnBaseTypeChanged();
						};

						if (null != this._BaseType)
						{
							OnBeforeBaseTypeChanged();
						}
						this._BaseType = value;
						OnBaseTypeChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnBaseTypeValidating(string value)
		{
			if (!TryDisconnect())
			{
				return false;
			}
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (this.BaseTypeValidating != null)
			{
				this.BaseTypeValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> BaseTypeValidating;

		protected internal virtual void OnBeforeBaseTypeChanged()
		{
			this.RaisePropertyChanging("BaseType");
		}
		public event EventHandler BaseTypeChanged;

		protected internal virtual void OnBaseTypeChanged()
		{
			if (null != this.BaseTypeChanged)
			{
				this.BaseTypeChanged(this, EventArgs.Empty);
			}
			this.RaisePropertyChanged("BaseType", true);
		}

		/// <summary>0) Properties which are basically auto generated</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(false)]
		[ResourceDisplayNameAttribute("OpcAcquisition.IsMatrix")]
		[ResourceDescriptionAttribute("OpcAcquisition.IsMatrix")]
		[ResourceCategoryAttribute("Category.SymbolOpc")]
		public bool IsMatrix
		{
			get
			{
				return this._IsMatrix;
			}
			set
			{
				// A bool has no null case, so unlike the string properties PropertyChanging is
				// raised on every accepted change.
				if (this._IsMatrix != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.IsMatrix <{1}->{2}>",
						Title, value,
						this._IsMatrix), Namespace);

					if (OnIsMatrixValidating(value))
					{
						// The bool is boxed into PreValue/SetValue and unboxed by the casts in the
						// undo and redo actions.
						cmd.PreValue = this._IsMatrix;
						cmd.SetValue = value;
						cmd.UndoAction = (object preVal) =>
						{
							OnBeforeIsMatrixChanged();
							this._IsMatrix = (bool)preVal;
							OnIsMatrixChanged();
						};
						cmd.RedoAction = (object setVal) =>
						{
							OnBeforeIsMatrixChanged();
							this._IsMatrix = (bool)setVal;
							OnIsMatrixChanged();
						};

						OnBeforeIsMatrixChanged();
						this._IsMatrix = value;
						OnIsMatrixChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnIsMatrixValidating(bool value)
		{
			if (!TryDisconnect())
			{
				return false;
			}
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (this.IsMatrixValidating != null)
			{
				this.IsMatrixValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> IsMatrixValidating;

		protected internal virtual void OnBeforeIsMatrixChanged()
		{
			this.RaisePropertyChanging("IsMatrix");
		}
		public event EventHandler IsMatrixChanged;

		protected internal virtual void OnIsMatrixChanged()
		{
			if (null != this.IsMatrixChanged)
			{
				this.IsMatrixChanged(this, EventArgs.Empty);
			}
			this.RaisePropertyChanged("IsMatrix", true);
		}

		/// <summary>0) Properties which are basically auto generated</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(false)]
		[ResourceDisplayNameAttribute("OpcAcquisition.Dimension")]
		[ResourceDescriptionAttribute("OpcAcquisition.Dimension")]
		[ResourceCategoryAttribute("Category.SymbolOpc")]
		public int Dimensions
		{
			get
			{
				return this._Dimensions;
			}
			set
			{
				// As an int, Dimensions raises PropertyChanging on every accepted change. The
				// value is passed unchanged into GetOpcSymbol.
				if (this._Dimensions != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.Dimensions <{1}->{2}>",
						Title, value,
						this._Dimensions), Namespace);

					if (OnDimensionsValidating(value))
					{
						cmd.PreValue = this._Dimensions;
						cmd.SetValue = value;
						cmd.UndoAction = (object preVal) =>
						{
							OnBeforeDimensionsChanged();
							this._Dimensions = (int)preVal;
							OnDimensionsChanged();
						};
						cmd.RedoAction = (object setVal) =>
						{
							OnBeforeDimensionsChanged();
							this._Dimensions = (int)setVal;
							OnDimensionsChanged();
						};

						OnBeforeDimensionsChanged();
						this._Dimensions = value;
						OnDimensionsChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnDimensionsValidating(int value)
		{
			if (!TryDisconnect())
			{
				return false;
			}
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (this.DimensionsValidating != null)
			{
				this.DimensionsValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> DimensionsValidating;

		protected internal virtual void OnBeforeDimensionsChanged()
		{
			this.RaisePropertyChanging("Dimensions");
		}
		public event EventHandler DimensionsChanged;

		protected internal virtual void OnDimensionsChanged()
		{
			if (null != this.DimensionsChanged)
			{
				this.DimensionsChanged(this, EventArgs.Empty);
			}
			this.RaisePropertyChanged("Dimensions", true);
		}

		/// <summary>0) Properties which are basically auto generated</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(true)]
		[ResourceDisplayNameAttribute("OpcAcquisition.Endpointname")]
		[ResourceDescriptionAttribute("OpcAcquisition.Endpointname")]
		[ResourceCategoryAttribute("Category.TargetOpc")]
		public string EndPointName
		{
			get
			{
				return this._EndPointName;
			}
			set
			{
				// First of the connection properties. These feed GetOPCAddress rather than the
				// symbol, but follow the same validated, undoable setter pattern.
				if (this._EndPointName != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.EndPointName <{1}->{2}>",
						Title, value,
						this._EndPointName), Namespace);

					if (OnEndPointNameValidating(value))
					{
						cmd.PreValue = this._EndPointName;
						cmd.SetValue = value;
						cmd.UndoAction = (object preVal) =>
						{
							OnBeforeEndPointNameChanged();
							this._EndPointName = (string)preVal;
							OnEndPointNameChanged();
						};
						cmd.RedoAction = (object setVal) =>
						{
							OnBeforeEndPointNameChanged();
							this._EndPointName = (string)setVal;
							OnEndPointNameChanged();
						};

						if (null != this._EndPointName)
						{
							OnBeforeEndPointNameChanged();
						}
						this._EndPointName = value;
						OnEndPointNameChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnEndPointNameValidating(string value)
		{
			if (!TryDisconnect())
			{
				return false;
			}
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (this.EndPointNameValidating != null)
			{
				this.EndPointNameValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> EndPointNameValidating;

		protected internal virtual void OnBeforeEndPointNameChanged()
		{
			this.RaisePropertyChanging("EndPointName");
		}
		public event EventHandler EndPointNameChanged;

		protected internal virtual void OnEndPointNameChanged()
		{
			if (null != this.EndPointNameChanged)
			{
				this.EndPointNameChanged(this, EventArgs.Empty);
			}
			this.RaisePropertyChanged("EndPointName", true);
		}

		/// <summary>0) Properties which are basically auto generated</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(true)]
		[ResourceDisplayNameAttribute("OpcAcquisition.ServerURL")]
		[ResourceDescriptionAttribute("OpcAcquisition.ServerURL")]
		[ResourceCategoryAttribute("Category.TargetOpc")]
		public string ServerURL
		{
			get
			{
				return this._ServerURL;
			}
			set
			{
				// Follows the shared string setter pattern. The value becomes ServerUrl in
				// GetOPCAddress.
				if (this._ServerURL != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.ServerURL <{1}->{2}>",
						Title, value,
						this._ServerURL), Namespace);

					if (OnServerURLValidating(value))
					{
						cmd.PreValue = this._ServerURL;
						cmd.SetValue = value;
						cmd.UndoAction = (object preVal) =>
						{
							OnBeforeServerURLChanged();
							this._ServerURL = (string)preVal;
							OnServerURLChanged();
						};
						cmd.RedoAction = (object setVal) =>
						{
							OnBeforeServerURLChanged();
							this._ServerURL = (string)setVal;
							OnServerURLChanged();
						};

						if (null != this._ServerURL)
						{
							OnBeforeServerURLChanged();
						}
						this._ServerURL = value;
						OnServerURLChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnServerURLValidating(string value)
		{
			if (!TryDisconnect())
			{
				return false;
			}
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (this.ServerURLValidating != null)
			{
				this.ServerURLValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> ServerURLValidating;

		protected internal virtual void OnBeforeServerURLChanged()
		{
			this.RaisePropertyChanging("ServerURL");
		}
		public event EventHandler ServerURLChanged;

		protected internal virtual void OnServerURLChanged()
		{
			if (null != this.ServerURLChanged)
			{
				this.ServerURLChanged(this, EventArgs.Empty);
			}
			this.RaisePropertyChanged("ServerURL", true);
		}

		/// <summary>0) Properties which are basically auto generated</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(true)]
		[ResourceDisplayNameAttribute("OpcAcquisition.SecurityPoliceUri")]
		[ResourceDescriptionAttribute("OpcAcquisition.SecurityPoliceUri")]
		[ResourceCategoryAttribute("Category.TargetOpc")]
		public string SecurityPolicyUri
		{
			get
			{
				return this._SecurityPolicyUri;
			}
			set
			{
				// Follows the shared string setter pattern. The value becomes SecurityPolicyUri in
				// GetOPCAddress.
				if (this._SecurityPolicyUri != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.SecurityPolicyUri <{1}->{2}>",
						Title, value,
						this._SecurityPolicyUri), Namespace);

					if (OnSecurityPolicyUriValidating(value))
					{
						cmd.PreValue = this._SecurityPolicyUri;
						cmd.SetValue = value;
						cmd.UndoAction = (object preVal) =>
						{
							OnBeforeSecurityPolicyUriChanged();
							this._SecurityPolicyUri = (string)preVal;
							OnSecurityPolicyUriChanged();
						};
						cmd.RedoAction = (object setVal) =>
						{
							OnBeforeSecurityPolicyUriChanged();
							this._SecurityPolicyUri = (string)setVal;
							OnSecurityPolicyUriChanged();
						};

						if (null != this._SecurityPolicyUri)
						{
							OnBeforeSecurityPolicyUriChanged();
						}
						this._SecurityPolicyUri = value;
						OnSecurityPolicyUriChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnSecurityPolicyUriValidating(string value)
		{
			if (!TryDisconnect())
			{
				return false;
			}
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (this.SecurityPolicyUriValidating != null)
			{
				this.SecurityPolicyUriValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> SecurityPolicyUriValidating;

		protected internal virtual void OnBeforeSecurityPolicyUriChanged()
		{
			this.RaisePropertyChanging("SecurityPolicyUri");
		}
		public event EventHandler SecurityPolicyUriChanged;

		protected internal virtual void OnSecurityPolicyUriChanged()
		{
			if (null != this.SecurityPolicyUriChanged)
			{
				this.SecurityPolicyUriChanged(this, EventArgs.Empty);
			}
			this.RaisePropertyChanged("SecurityPolicyUri", true);
		}

		/// <summary>0) Properties which are basically auto generated</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(false)]
		[ResourceDisplayNameAttribute("OpcAcquisition.IdentityType")]
		[ResourceDescriptionAttribute("OpcAcquisition.IdentityType")]
		[ResourceCategoryAttribute("Category.TargetOpc")]
		public OpcUaIdentityType IdentityType
		{
			get
			{
				return this._IdentityType;
			}
			set
			{
				// As an enum, IdentityType has no null case, so PropertyChanging is raised on
				// every accepted change.
				if (this._IdentityType != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.IdentityType <{1}->{2}>",
						Title, value,
						this._IdentityType), Namespace);

					if (OnIdentityTypeValidating(value))
					{
						// The enum value is boxed here and unboxed by the casts in the undo and
						// redo actions.
						cmd.PreValue = this._IdentityType;
						cmd.SetValue = value;
						cmd.UndoAction = (object preVal) =>
						{
							OnBeforeIdentityTypeChanged();
							this._IdentityType = (OpcUaIdentityType)preVal;
							OnIdentityTypeChanged();
						};
						cmd.RedoAction = (object setVal) =>
						{
							OnBeforeIdentityTypeChanged();
							this._IdentityType = (OpcUaIdentityType)setVal;
							OnIdentityTypeChanged();
						};

						OnBeforeIdentityTypeChanged();
						this._IdentityType = value;
						OnIdentityTypeChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnIdentityTypeValidating(OpcUaIdentityType value)
		{
			if (!TryDisconnect())
			{
				return false;
			}
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (this.IdentityTypeValidating != null)
			{
				this.IdentityTypeValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> IdentityTypeValidating;

		protected internal virtual void OnBeforeIdentityTypeChanged()
		{
			this.RaisePropertyChanging("IdentityType");
		}
		public event EventHandler IdentityTypeChanged;

		protected internal virtual void OnIdentityTypeChanged()
		{
			if (null != this.IdentityTypeChanged)
			{
				this.IdentityTypeChanged(this, EventArgs.Empty);
			}
			this.RaisePropertyChanged("IdentityType", true);
		}

		/// <summary>0) Properties which are basically auto generated</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(false)]
		[ResourceDisplayNameAttribute("OpcAcquisition.UserName")]
		[ResourceDescriptionAttribute("OpcAcquisition.UserName")]
		[ResourceCategoryAttribute("Category.TargetOpc")]
		public string UserName
		{
			get
			{
				return this._UserName;
			}
			set
			{
				// Follows the shared string setter pattern. The field starts as an empty string,
				// so the first change normally raises PropertyChanging too.
				if (this._UserName != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.UserName <{1}->{2}>",
						Title, value,
						this._UserName), Namespace);

					if (OnUserNameValidating(value))
					{
						cmd.PreValue = this._UserName;
						cmd.SetValue = value;
						cmd.UndoAction = (object preVal) =>
						{
							OnBeforeUserNameChanged();
							this._UserName = (string)preVal;
							OnUserNameChanged();
						};
						cmd.RedoAction = (object setVal) =>
						{
							OnBeforeUserNameChanged();
							this._UserName = (string)setVal;
							OnUserNameChanged();
						};

						if (null != this._UserName)
						{
							OnBeforeUserNameChanged();
						}
						this._UserName = value;
						OnUserNameChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnUserNameValidating(string value)
		{
			if (!TryDisconnect())
			{
				return false;
			}
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (this.UserNameValidating != null)
			{
				this.UserNameValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> UserNameValidating;

		protected internal virtual void OnBeforeUserNameChanged()
		{
			this.RaisePropertyChanging("UserName");
		}
		public event EventHandler UserNameChanged;

		protected internal virtual void OnUserNameChanged()
		{
			if (null != this.UserNameChanged)
			{
				this.UserNameChanged(this, EventArgs.Empty);
			}
			this.RaisePropertyChanged("UserName", true);
		}
		#region internal methods
		/// <summary>
		/// Each call builds a new OpcUaAddress from the five connection properties. The returned
		/// object does not follow later property changes.
		/// </summary>
		internal OpcUaAddress GetOPCAddress()
		{
			return new OpcUaAddress()
			{
				EndpointName = this.EndPointName,
				IdentityType = this.IdentityType,
				SecurityPolicyUri = this.SecurityPolicyUri,
				ServerUrl = this.ServerURL,
				UserName = this.UserName
			};
		}
		/// <summary>
		/// Combines this class's symbol properties with IsArray and ArrayLength, which are not
		/// declared in this class. The result is a snapshot taken at call time.
		/// </summary>
		internal OpcSymbol GetOpcSymbol()
		{
			return new OpcSymbol()
			{
				Name = this.SymbolName,
				Path = this.SymbolPath,
				BitSize = this.BitSize,
				BaseType = this.BaseType,
				NodeClass = this.NodeClass,
				NodeId = this.NodeID,
				NamespaceName = this.OPCNamespaceName,
				IsArray = this.IsArray,
				ArrayLength = this.ArrayLength,
				IsMatrix = this.IsMatrix,
				Dimensions = this.Dimensions
			};
		}
		#endregion

		#region Copy and Clone
		/// <summary>
		/// Base members are copied first. Only when the source is also an OpcAcquisition are the
		/// connection and symbol values copied; any other source copies only the base part. Each
		/// assignment goes through its setter, so equal values are skipped and each changed one is
		/// validated and added to undo history.
		/// </summary>
		protected override void _SetCopy(MeasurementMemberBase org)
		{
			base._SetCopy(org);
			OpcAcquisition oacq = org as OpcAcquisition;
			if (null != oacq)
			{
				// Connection settings are copied before symbol settings. Each setter validates
				// independently, so a cancelled or failed validation leaves just that one value
				// unchanged while the others are still copied.
				this.EndPointName = oacq.EndPointName;
				this.IdentityType = oacq.IdentityType;
				this.SecurityPolicyUri = oacq.SecurityPolicyUri;
				this.ServerURL = oacq.ServerURL;
				this.UserName = oacq.UserName;

				this.SymbolName = oacq.SymbolName;
				this.SymbolPath = oacq.SymbolPath;
				this.BitSize = oacq.BitSize;
				this.BaseType = oacq.BaseType;
				this.NodeClass = oacq.NodeClass;
				this.NodeID = oacq.NodeID;
				this.OPCNamespaceName = oacq.OPCNamespaceName;
				// ArrayLength is assigned here, while IsArray, which GetOpcSymbol also reads, is
				// not assigned in this method.
				this.ArrayLength = oacq.ArrayLength;
				this.IsMatrix = oacq.IsMatrix;
				this.Dimensions = oacq.Dimensions;
			}
		}
		#endregion

		/// <summary>
		/// Returns false for any argument that is not an OpcAcquisition, including null. Exceptions
		/// are caught, and result keeps whatever value it held when the exception occurred.
		/// </summary>
		public override bool HasSameTarget(Acquisition Acquisition)
		{
			bool result = false;
			try
			{
				OpcAcquisition opc = Acquisition as OpcAcquisition;
				if (null != opc)
				{
					result = base.HasSameTarget(Acquisition);
					// The base comparison must hold and every connection and symbol field must
					// match. Strings use C#'s ordinal equality, so two nulls match but null and an
					// empty string do not. ArrayLength and IsArray are not compared in this
					// method.
					result = result
					&& this.EndPointName == opc.EndPointName
					&& this.IdentityType == opc.IdentityType
					&& this.SecurityPolicyUri == opc.SecurityPolicyUri
					&& this.ServerURL == opc.ServerURL
					&& this.UserName == opc.UserName

					&& this.SymbolName == opc.SymbolName
					&& this.SymbolPath == opc.SymbolPath
					&& this.BitSize == opc.BitSize
					&& this.BaseType == opc.BaseType
					&& this.NodeClass == opc.NodeClass
					&& this.NodeID == opc.NodeID
					&& this.OPCNamespaceName == opc.OPCNamespaceName
					&& this.IsMatrix == opc.IsMatrix
					&& this.Dimensions == opc.Dimensions;
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Every instance returns the same hash. This stays consistent with any equality
		/// definition, and hash-based collections put all instances in one bucket.
		/// </summary>
		public override int GetHashCode()
		{
			return 0;
		}

		/// <summary>
		/// Only forwards to the base implementation.
		/// </summary>
		public override void UpdatePropertyAttributes()
		{
			base.UpdatePropertyAttributes();
		}

		/// <summary>
		/// The display name is just SymbolName, so it is null until a symbol name is assigned.
		/// OnSymbolNameChanged raises the full-name notification whenever this value changes.
		/// </summary>
		public override string GetFullName()
		{
			return SymbolName;
		}
	}
}
