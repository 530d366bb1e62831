/*
 * Models a measurement track whose data is an array, either drawn as chart lines or handled as an
 * image. Every editable property uses the same setter pattern: it skips equal values, checks
 * validation hooks and handlers, raises changing and changed notifications, and records an
 * undo/redo command with UndoRedoManager. Changes to the base type and to the data elements
 * recompute PossibleDataLoss, which feeds the track's ConfigState. Graphs come either from one
 * oversampled line per track or from one line per element. Incoming values are gathered per
 * timestamp in ValueCache objects under a lock before they are handed to those graphs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.TargetBrowser.Utilities;
using DataTypeCategory = TwinCAT.TargetBrowser.Definition.DataTypeCategory;

namespace TwinCAT.Analytics.DataScout
{
	/// <summary>
	/// A track bound to array variables; TearApart can replace it in its parent with a
	/// ContainerTrack of one SingleTrack per element.
	/// </summary>
	public class ArrayTrack : BaseTrack
	{
		/// <summary>
		/// Set only while DataTypeFromParent or LengthFromParent runs, so the BaseType and
		/// StringLength validators accept a parent-driven change even when the track cannot be
		/// modified or is an array element.
		/// </summary>
		private bool _changeTypeFromParent;

		private uint _arrayLength;

		private bool _isImage;

		private DataType _baseType;

		/// <summary>
		/// Backing value for PossibleDataLoss; within this class only CheckDataLossPossible assigns
		/// it.
		/// </summary>
		private bool _possibleDataLoss;

		/// <summary>
		/// Starts at 256 from the parameterless constructor; it is overwritten only for base types
		/// with AdjustableSize.
		/// </summary>
		private uint _stringLength;

		private ImageSize _imageInfo;

		private Color _drawColor;

		private bool _isOversampling;

		/// <summary>
		/// Guards _timeValues, which CacheGraphValue reads and mutates.
		/// </summary>
		private object _cacheLock = new object();
		/// <summary>
		/// Partial rows keyed by timestamp; each holds element values for one sample time until the
		/// cache reports it complete, then the entry is removed.
		/// </summary>
		private Dictionary<long, ValueCache<object>> _timeValues = new Dictionary<long, ValueCache<object>>();

		#region Constructors

		/// <summary>
		/// The symbol-based and internal constructors chain here; the copy constructor chains to
		/// the base instead.
		/// </summary>
		public ArrayTrack()
		{
			_stringLength = 256u;
			base.VariablesExpandable = true;
		}

		/// <summary>
		/// Every assignment below goes through an undoable setter, so building a track appends
		/// commands to UndoRedoManager. BaseType comes first while _baseType is still null, so its
		/// built-in validation cannot cancel it. Setting IsOversampling to true, which happens
		/// whenever the symbol is not an image, rebuilds the graphs before ArrayLength is set;
		/// oversampling needs only one graph, so this order still works.
		/// </summary>
		public ArrayTrack(string name, SymbolInfo symbol): this()
		{
			base.Name = name;
			TrackEditorHelper.ParseArrayInfo(symbol, out uint arrLen, out ImageSize imageSize, out bool isImage, out DataType dataType);
			this.BaseType = dataType;
			this.IsImage = isImage;
			this.IsOversampling = !isImage;
			this.ArrayLength = arrLen;
			this.ImageInfo = imageSize;
			if (dataType.AdjustableSize)
			{
				this.StringLength = symbol.TypeInfo.StringLength;
			}
		}

		/// <summary>
		/// Oversampling is forced off for images: isImage true with isOversampling true still
		/// yields false.
		/// </summary>
		internal ArrayTrack(string name, DataType baseType, bool isImage, bool isOversampling, uint arrayLength, ImageSize imageInfo, uint stringLength): this()
		{
			base.Name = name;
			this.BaseType = baseType;
			this.IsImage = isImage;
			this.IsOversampling = !isImage & isOversampling;
			this.ArrayLength = arrayLength;
			this.ImageInfo = imageInfo;
			if (baseType.AdjustableSize)
			{
				this.StringLength = stringLength;
			}
		}

		public ArrayTrack(ArrayTrack track): base(track)
		{
			
		}
		#endregion

		#region Properties

		/// <summary>
		/// The pattern shared by every property setter: equal values are ignored; the command text
		/// lists the new value before the old one; if validation cancels, nothing is assigned and
		/// no command is recorded. The undo and redo delegates replay the same changing, assign and
		/// changed steps. Changing ArrayLength does not rebuild graphs.
		/// </summary>
		[RefreshPropertiesAttribute(RefreshProperties.All), ReadOnly(false), Browsable(true), DisplayName("ArrayLength"), Description(""), Category("Misc")]
		public uint ArrayLength
		{
			get
			{
				return this._arrayLength;
			}
			set
			{
				if (this._arrayLength != value)
				{
					MeasurementCommand measurementCommand = new MeasurementCommand(string.Format("{0}.ArrayLength <{1}->{2}>", this.Title, value, this._arrayLength), this.Namespace);
					if (this.OnArrayLengthValidating(value))
					{
						measurementCommand.PreValue = this._arrayLength;
						measurementCommand.SetValue = value;
						measurementCommand.UndoAction = delegate(object preVal)
						{
							this.OnBeforeArrayLengthChanged();
							this._arrayLength = (uint)preVal;
							this.OnArrayLengthChanged();
						};
						measurementCommand.RedoAction = delegate(object setVal)
						{
							this.OnBeforeArrayLengthChanged();
							this._arrayLength = (uint)setVal;
							this.OnArrayLengthChanged();
						};
						this.OnBeforeArrayLengthChanged();
						this._arrayLength = value;
						this.OnArrayLengthChanged();
						// The command is appended only after the value has already been applied,
						// so the manager receives a change that is already in effect.
						UndoRedoManager.Instance.Append(measurementCommand);
					}
				}
			}
		}

		/// <summary>
		/// There is no built-in rule here, so any length, zero included, passes unless a handler
		/// sets Cancel.
		/// </summary>
		protected internal virtual bool OnArrayLengthValidating(uint value)
		{
			ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);
			this.ArrayLengthValidating?.Invoke(this, validatingEventArgs);
			return !validatingEventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> ArrayLengthValidating;

		protected internal virtual void OnBeforeArrayLengthChanged()
		{
			base.RaisePropertyChanging("ArrayLength");
		}

		public event EventHandler ArrayLengthChanged;

		protected internal virtual void OnArrayLengthChanged()
		{
			this.ArrayLengthChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged("ArrayLength", true);
		}


		[RefreshPropertiesAttribute(RefreshProperties.All), ReadOnly(false), Browsable(true), DisplayName("IsImage"), Description(""), Category("Misc")]
		public bool IsImage
		{
			get
			{
				return this._isImage;
			}
			set
			{
				if (this._isImage != value)
				{
					MeasurementCommand measurementCommand = new MeasurementCommand(string.Format("{0}.IsImage <{1}->{2}>", this.Title, value, this._isImage), this.Namespace);
					if (this.OnIsImageValidating(value))
					{
						measurementCommand.PreValue = this._isImage;
						measurementCommand.SetValue = value;
						measurementCommand.UndoAction = delegate(object preVal)
						{
							this.OnBeforeIsImageChanged();
							this._isImage = (bool)preVal;
							this.OnIsImageChanged();
						};
						measurementCommand.RedoAction = delegate(object setVal)
						{
							this.OnBeforeIsImageChanged();
							this._isImage = (bool)setVal;
							this.OnIsImageChanged();
						};
						this.OnBeforeIsImageChanged();
						this._isImage = value;
						this.OnIsImageChanged();
						UndoRedoManager.Instance.Append(measurementCommand);
					}
				}
			}
		}

		protected internal virtual bool OnIsImageValidating(bool value)
		{
			ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);
			this.IsImageValidating?.Invoke(this, validatingEventArgs);
			return !validatingEventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> IsImageValidating;

		protected internal virtual void OnBeforeIsImageChanged()
		{
			base.RaisePropertyChanging("IsImage");
		}

		public event EventHandler IsImageChanged;

		/// <summary>
		/// Graphs are rebuilt because the UpdateGraphs override adds lines only while IsImage is
		/// false.
		/// </summary>
		protected internal virtual void OnIsImageChanged()
		{
			this.UpdateGraphs();
			this.IsImageChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged("IsImage", true);
		}



		[RefreshPropertiesAttribute(RefreshProperties.All), ReadOnly(false), Browsable(true), DisplayName("BaseType"), Description(""), Category("Misc")]
		public DataType BaseType
		{
			get
			{
				return this._baseType;
			}
			set
			{
				if (this._baseType != value)
				{
					MeasurementCommand measurementCommand = new MeasurementCommand(string.Format("{0}.BaseType <{1}->{2}>", this.Title, value, this._baseType), this.Namespace);
					if (this.OnBaseTypeValidating(value))
					{
						measurementCommand.PreValue = this._baseType;
						measurementCommand.SetValue = value;
						measurementCommand.UndoAction = delegate(object preVal)
						{
							this.OnBeforeBaseTypeChanged();
							this._baseType = (DataType)preVal;
							this.OnBaseTypeChanged();
						};
						measurementCommand.RedoAction = delegate(object setVal)
						{
							this.OnBeforeBaseTypeChanged();
							this._baseType = (DataType)setVal;
							this.OnBaseTypeChanged();
						};
						// On the first assignment, when no type is set yet (constructor or XML
						// read), no changing notification is raised; the changed notification
						// still is. The undo and redo delegates always raise both.
						if (this._baseType != null)
						{
							this.OnBeforeBaseTypeChanged();
						}
						this._baseType = value;
						this.OnBaseTypeChanged();
						UndoRedoManager.Instance.Append(measurementCommand);
					}
				}
			}
		}

		protected internal virtual bool OnBaseTypeValidating(DataType value)
		{
			ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);
			// This cancels by default when the track is unmodifiable or is an array element,
			// unless the change comes from the parent or no type is set yet. Example: an array
			// element whose BaseType is already set refuses a direct assignment but accepts the
			// same type through DataTypeFromParent. Handlers run afterwards and may flip Cancel
			// either way.
			validatingEventArgs.Cancel = ((!base.CanBeModified || base.IsArrayElement) && !this._changeTypeFromParent && this.BaseType != null);
			this.BaseTypeValidating?.Invoke(this, validatingEventArgs);
			return !validatingEventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> BaseTypeValidating;

		protected internal virtual void OnBeforeBaseTypeChanged()
		{
			base.RaisePropertyChanging("BaseType");
		}

		public event EventHandler BaseTypeChanged;

		/// <summary>
		/// The new type is pushed to every graph. Because CheckDataLossPossible may then change
		/// PossibleDataLoss, one BaseType change can record a second undo command.
		/// </summary>
		protected internal virtual void OnBaseTypeChanged()
		{
			foreach (var item in this.Graphs)
			{
				item.DataType = this.BaseType;
			}
			this.BaseTypeChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged("BaseType", true);
			this.CheckDataLossPossible();
		}


		/// <summary>
		/// Hidden from the property grid and excluded from XML; the value is always derived from
		/// the data elements and BaseType.
		/// </summary>
		[Browsable(false), XmlIgnore]
		public bool PossibleDataLoss
		{
			get
			{
				return this._possibleDataLoss;
			}
			protected set
			{
				if (this._possibleDataLoss != value)
				{
					MeasurementCommand measurementCommand = new MeasurementCommand(string.Format("{0}.PossibleDataLoss <{1}->{2}>", this.Title, value, this._possibleDataLoss), this.Namespace);
					if (this.OnPossibleDataLossValidating(value))
					{
						measurementCommand.PreValue = this._possibleDataLoss;
						measurementCommand.SetValue = value;
						measurementCommand.UndoAction = delegate(object preVal)
						{
							this.OnBeforePossibleDataLossChanged();
							this._possibleDataLoss = (bool)preVal;
							this.OnPossibleDataLossChanged();
						};
						measurementCommand.RedoAction = delegate(object setVal)
						{
							this.OnBeforePossibleDataLossChanged();
							this._possibleDataLoss = (bool)setVal;
							this.OnPossibleDataLossChanged();
						};
						this.OnBeforePossibleDataLossChanged();
						this._possibleDataLoss = value;
						this.OnPossibleDataLossChanged();
						UndoRedoManager.Instance.Append(measurementCommand);
					}
				}
			}
		}

		protected internal virtual bool OnPossibleDataLossValidating(bool value)
		{
			ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);
			this.PossibleDataLossValidating?.Invoke(this, validatingEventArgs);
			return !validatingEventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> PossibleDataLossValidating;

		protected internal virtual void OnBeforePossibleDataLossChanged()
		{
			base.RaisePropertyChanging("PossibleDataLoss");
		}

		public event EventHandler PossibleDataLossChanged;

		/// <summary>
		/// Calls UpdateConfigState so that a true value turns into TypeConflict.
		/// </summary>
		protected internal virtual void OnPossibleDataLossChanged()
		{
			this.PossibleDataLossChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged("PossibleDataLoss", true);
			this.UpdateConfigState();
		}


		[RefreshPropertiesAttribute(RefreshProperties.All), ReadOnly(false), Browsable(true), DisplayName("StringLength"), Description(""), Category("Misc")]
		public uint StringLength
		{
			get
			{
				return this._stringLength;
			}
			set
			{
				if (this._stringLength != value)
				{
					MeasurementCommand measurementCommand = new MeasurementCommand(string.Format("{0}.StringLength <{1}->{2}>", this.Title, value, this._stringLength), this.Namespace);
					if (this.OnStringLengthValidating(value))
					{
						measurementCommand.PreValue = this._stringLength;
						measurementCommand.SetValue = value;
						measurementCommand.UndoAction = delegate(object preVal)
						{
							this.OnBeforeStringLengthChanged();
							this._stringLength = (uint)preVal;
							this.OnStringLengthChanged();
						};
						measurementCommand.RedoAction = delegate(object setVal)
						{
							this.OnBeforeStringLengthChanged();
							this._stringLength = (uint)setVal;
							this.OnStringLengthChanged();
						};
						this.OnBeforeStringLengthChanged();
						this._stringLength = value;
						this.OnStringLengthChanged();
						UndoRedoManager.Instance.Append(measurementCommand);
					}
				}
			}
		}

		protected internal virtual bool OnStringLengthValidating(uint value)
		{
			ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);
			// && binds tighter than ||, so a length below 2 is refused in every case, even from
			// the parent. Example: LengthFromParent(1) is cancelled, while LengthFromParent(80) on
			// an array element is accepted.
			validatingEventArgs.Cancel = ((!base.CanBeModified || base.IsArrayElement) && !this._changeTypeFromParent || value < 2);
			this.StringLengthValidating?.Invoke(this, validatingEventArgs);
			return !validatingEventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> StringLengthValidating;

		protected internal virtual void OnBeforeStringLengthChanged()
		{
			base.RaisePropertyChanging("StringLength");
		}

		public event EventHandler StringLengthChanged;

		protected internal virtual void OnStringLengthChanged()
		{
			this.StringLengthChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged("StringLength", true);
		}



		[RefreshPropertiesAttribute(RefreshProperties.All), ReadOnly(false), Browsable(true), DisplayName("ImageInfo"), Description(""), Category("Misc")]
		public ImageSize ImageInfo
		{
			get
			{
				return this._imageInfo;
			}
			set
			{
				if (this._imageInfo != value)
				{
					MeasurementCommand measurementCommand = new MeasurementCommand(string.Format("{0}.ImageInfo <{1}->{2}>", this.Title, value, this._imageInfo), this.Namespace);
					if (this.OnImageInfoValidating(value))
					{
						measurementCommand.PreValue = this._imageInfo;
						measurementCommand.SetValue = value;
						measurementCommand.UndoAction = delegate(object preVal)
						{
							this.OnBeforeImageInfoChanged();
							this._imageInfo = (ImageSize)preVal;
							this.OnImageInfoChanged();
						};
						measurementCommand.RedoAction = delegate(object setVal)
						{
							this.OnBeforeImageInfoChanged();
							this._imageInfo = (ImageSize)setVal;
							this.OnImageInfoChanged();
						};
						// As with BaseType, the changing notification is skipped when no ImageInfo
						// was set before.
						if (this._imageInfo != null)
						{
							this.OnBeforeImageInfoChanged();
						}
						this._imageInfo = value;
						this.OnImageInfoChanged();
						UndoRedoManager.Instance.Append(measurementCommand);
					}
				}
			}
		}

		protected internal virtual bool OnImageInfoValidating(ImageSize value)
		{
			ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);
			this.ImageInfoValidating?.Invoke(this, validatingEventArgs);
			return !validatingEventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> ImageInfoValidating;

		protected internal virtual void OnBeforeImageInfoChanged()
		{
			base.RaisePropertyChanging("ImageInfo");
		}

		public event EventHandler ImageInfoChanged;

		protected internal virtual void OnImageInfoChanged()
		{
			this.ImageInfoChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged("ImageInfo", true);
		}


		[RefreshPropertiesAttribute(RefreshProperties.All), ReadOnly(false), Browsable(true), DisplayName("DrawColor"), Description(""), Category("Misc")]
		public Color DrawColor
		{
			get
			{
				return this._drawColor;
			}
			set
			{
				if (this._drawColor != value)
				{
					MeasurementCommand measurementCommand = new MeasurementCommand(string.Format("{0}.DrawColor <{1}->{2}>", this.Title, value, this._drawColor), this.Namespace);
					if (this.OnDrawColorValidating(value))
					{
						measurementCommand.PreValue = this._drawColor;
						measurementCommand.SetValue = value;
						measurementCommand.UndoAction = delegate(object preVal)
						{
							this.OnBeforeDrawColorChanged();
							this._drawColor = (Color)preVal;
							this.OnDrawColorChanged();
						};
						measurementCommand.RedoAction = delegate(object setVal)
						{
							this.OnBeforeDrawColorChanged();
							this._drawColor = (Color)setVal;
							this.OnDrawColorChanged();
						};
						this.OnBeforeDrawColorChanged();
						this._drawColor = value;
						this.OnDrawColorChanged();
						UndoRedoManager.Instance.Append(measurementCommand);
					}
				}
			}
		}

		protected internal virtual bool OnDrawColorValidating(Color value)
		{
			ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);
			this.DrawColorValidating?.Invoke(this, validatingEventArgs);
			return !validatingEventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> DrawColorValidating;

		protected internal virtual void OnBeforeDrawColorChanged()
		{
			base.RaisePropertyChanging("DrawColor");
		}

		public event EventHandler DrawColorChanged;

		/// <summary>
		/// Recolors the graphs after notifying, so listeners see the new DrawColor before the lines
		/// change.
		/// </summary>
		protected internal virtual void OnDrawColorChanged()
		{
			this.DrawColorChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged("DrawColor", true);
			this.SetLineColors();
		}


		[RefreshPropertiesAttribute(RefreshProperties.All), ReadOnly(false), Browsable(true), DisplayName("IsOversampling"), Description(""), Category("Misc")]
		public bool IsOversampling
		{
			get
			{
				return this._isOversampling;
			}
			set
			{
				if (this._isOversampling != value)
				{
					MeasurementCommand measurementCommand = new MeasurementCommand(string.Format("{0}.IsOversampling <{1}->{2}>", this.Title, value, this._isOversampling), this.Namespace);
					if (this.OnIsOversamplingValidating(value))
					{
						measurementCommand.PreValue = this._isOversampling;
						measurementCommand.SetValue = value;
						measurementCommand.UndoAction = delegate(object preVal)
						{
							this.OnBeforeIsOversamplingChanged();
							this._isOversampling = (bool)preVal;
							this.OnIsOversamplingChanged();
						};
						measurementCommand.RedoAction = delegate(object setVal)
						{
							this.OnBeforeIsOversamplingChanged();
							this._isOversampling = (bool)setVal;
							this.OnIsOversamplingChanged();
						};
						this.OnBeforeIsOversamplingChanged();
						this._isOversampling = value;
						this.OnIsOversamplingChanged();
						UndoRedoManager.Instance.Append(measurementCommand);
					}
				}
			}
		}

		protected internal virtual bool OnIsOversamplingValidating(bool value)
		{
			ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);
			this.IsOversamplingValidating?.Invoke(this, validatingEventArgs);
			return !validatingEventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> IsOversamplingValidating;

		protected internal virtual void OnBeforeIsOversamplingChanged()
		{
			base.RaisePropertyChanging("IsOversampling");
		}

		public event EventHandler IsOversamplingChanged;

		/// <summary>
		/// Iterates a copy of Graphs because RemoveGraph changes the collection. The lines are then
		/// rebuilt as either one oversampled graph or one graph per element.
		/// </summary>
		protected internal virtual void OnIsOversamplingChanged()
		{
			foreach (ChartingComponent graph in this.Graphs.ToArray())
			{
				this.RemoveGraph(graph);
			}
			this.UpdateGraphs();
			this.IsOversamplingChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged("IsOversampling", true);
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Collects the data types of all variables in all data elements and reports loss if
		/// BaseType.Compatible returns false for any distinct one. With no data elements or no
		/// BaseType the flag is cleared.
		/// </summary>
		private void CheckDataLossPossible()
		{
			if (this.DataElements.Any() && this.BaseType != null)
			{
				List<DataType> dataTypes = new List<DataType>();
				foreach (DataElement dataElement in this.DataElements)
				{
					foreach (Variable variable in dataElement.Variables)
					{
						dataTypes.Add(variable.DataType);
					}
				}
				if (dataTypes.Distinct().All(x => this.BaseType.Compatible(x)))
				{
					this.PossibleDataLoss = false;
				}
				else
				{
					this.PossibleDataLoss = true;
				}
			}
			else
			{
				this.PossibleDataLoss = false;
			}
		}
		/// <summary>
		/// One graph or none takes DrawColor unchanged. More graphs get a linear gradient down to
		/// half intensity. Example: DrawColor (200,100,50) with 3 graphs gives end (100,50,25); i=1
		/// gives 150, 75 and 37 (37.5 truncated); i=2 gives the end color. Alpha stays DrawColor.A.
		/// </summary>
		private void SetLineColors()
		{
			if (this.Graphs.Count <= 1)
			{
				foreach (var item in this.Graphs)
				{
					item.DrawColor = this.DrawColor;
				}
			}
			else
			{
				Color endColor = Color.FromArgb(this.DrawColor.A, this.DrawColor.R / 2, this.DrawColor.G / 2, this.DrawColor.B / 2);
				for (int i = 0; i < Graphs.Count; i++)
				{
					int red = (int)Math.Max(0, Math.Min(255, this.DrawColor.R - (this.DrawColor.R - endColor.R) * ((double)i / (double)Math.Max(1, Graphs.Count - 1))));
					int green = (int)Math.Max(0, Math.Min(255, this.DrawColor.G - (this.DrawColor.G - endColor.G) * ((double)i / (double)Math.Max(1, Graphs.Count - 1))));
					int blue = (int)Math.Max(0, Math.Min(255, this.DrawColor.B - (this.DrawColor.B - endColor.B) * ((double)i / (double)Math.Max(1, Graphs.Count - 1))));
					this.Graphs[i].DrawColor = Color.FromArgb(endColor.A, red, green, blue);
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Only array-category symbols are used, and only when the parent chain finds their source
		/// and ParseArrayVariable returns a variable. Each element takes the cycle time of the
		/// first symbol and is inserted at the same index. Null symbols do nothing.
		/// </summary>
		public override void InsertDataElement(SymbolInfoCollection symbols, bool merge, int index)
		{
			if (symbols != null)
			{
				foreach (var item in symbols)
				{
					if (item.TypeInfo.Category == DataTypeCategory.Array)
					{
						FindSourceEventArgs source = new FindSourceEventArgs(item.TargetDefinition);

						this.RaiseFindSource(source);
						if (source.SourceFound)
						{
							var variable = this.ParseArrayVariable(item, true);
							if (variable != null)
							{
								var element = new DataElement(variable, source.Source, source.StartTime, source.EndTime, symbols[0].CycleTime);
								this.InsertDataElement(element, index);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Matches another ArrayTrack of equal length, or an array ContainerTrack classified
		/// SinglePrimitive whose subtrack count equals ArrayLength. As a struct member, the names
		/// must also match.
		/// </summary>
		public override bool CanBeInArrayOf(BaseTrack compare, bool isStructMember)
		{
			if (compare is ArrayTrack arr && arr.ArrayLength == this.ArrayLength)
			{
				if (isStructMember && compare.Name != this.Name)
				{
					return false;
				}
				return true;
			}
			else if (compare is ContainerTrack cont && cont.SubTracks.Count() == this.ArrayLength)
			{
				if (isStructMember && compare.Name != this.Name)
				{
					return false;
				}
				if (cont.ContainerType == ContainerTypes.Array && cont.ArrayClassification == ArrayClass.SinglePrimitive)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Every variable must be an ArrayVariable of equal length or a container with ArrayLength
		/// non-nested sub variables; the first mismatch returns false. Null or empty input returns
		/// false because the flag starts false.
		/// </summary>
		public override bool Compatible(IEnumerable<Variable> symbols)
		{
			bool compatible = false;
			if (symbols != null)
			{
				foreach (var item in symbols)
				{
					if (item is ArrayVariable arr && this.ArrayLength == arr.ArrayLength)
					{
						compatible = true;
						continue;
					}
					else if (item is ContainerVariable cont)
					{
						if (cont.SubVariables.Count == this.ArrayLength)
						{
							if (cont.SubVariables.All(x => !(x is ContainerVariable) && !(x is ArrayVariable)))
							{
								compatible = true;
								continue;
							}
						}
					}
					compatible = false;
					break;
				}
			}
			return compatible;
		}

		/// <summary>
		/// No other track is ever treated as compatible with an array track.
		/// </summary>
		public override bool Compatible(BaseTrack track)
		{
			return false;
		}

		/// <summary>
		/// Creates one SingleTrack named Name[i] per element. Each takes a per-index view of data
		/// elements that hold exactly one ArrayVariable; other elements are skipped. The finished
		/// container then replaces this track in its parent.
		/// </summary>
		public override void TearApart()
		{
			base.TearApart();
			ContainerTrack tr = new ContainerTrack();
			tr.Initializing = true;
			tr.ContainerType = ContainerTypes.Array;
			tr.ArrayType = this.BaseType;
			tr.Name = this.Name;
			Color endColor = Color.FromArgb(this.DrawColor.A, this.DrawColor.R / 2, this.DrawColor.G / 2, this.DrawColor.B / 2);
			for (int i = 0; i < ArrayLength; i++)
			{
				var singleTrack = new SingleTrack();
				singleTrack.Name = string.Format("{0}[{1}]", this.Name, i);
				// This gradient uses integer arithmetic and multiplies before dividing. Max(2, …)
				// keeps the divisor at least 1. Example: R=200, length 5: i=4 gives 200-100*4/4 =
				// 100.
				int red = this.DrawColor.R - (this.DrawColor.R - endColor.R) * i / (Math.Max(2, (int)ArrayLength) - 1);
				int green = this.DrawColor.G - (this.DrawColor.G - endColor.G) * i / (Math.Max(2,(int)ArrayLength) - 1);
				int blue = this.DrawColor.B - (this.DrawColor.B - endColor.B) * i / (Math.Max(2, (int)ArrayLength) - 1);
				singleTrack.DrawColor = Color.FromArgb(this.DrawColor.A, red, green, blue);
				foreach (var item in this.DataElements)
				{
					if (item.Variables.Count == 1 && item.Variables[0] is ArrayVariable arrVar)
					{
						var element = new DataElement(arrVar.CreateIndexVariable(i), item.Target, item.TargetStartTime, item.TargetEndTime, item.CycleTime);
						element.TargetEndTime = item.TargetEndTime;
						element.TargetStartTime = item.TargetStartTime;
						singleTrack.InsertDataElement(element, item);
					}
				}
				tr.AddTrack(singleTrack);
			}
			tr.IsOversampling = this.IsOversampling;
			tr.Initializing = false;
			ReplaceTrackEventArgs arg = new ReplaceTrackEventArgs(new BaseTrack[] { tr });
			this.RaiseReplaceInParent(arg);
		}

		/// <summary>
		/// Produces one array container holding a default Variable per element, with no link to the
		/// stored data.
		/// </summary>
		public override IEnumerable<Variable> ConvertToVariables()
		{
			ContainerVariable container = new ContainerVariable(this.Name, this.BaseType, "", true);
			for (int i = 0; i < ArrayLength; i++)
			{
				container.AddVariable(new Variable());
			}
			return new List<Variable>() { container };
		}

		/// <summary>
		/// The flag is held only around the setter so the parent-driven type passes
		/// OnBaseTypeValidating; the type is first reduced by TypeManager.GetSingleType.
		/// </summary>
		protected internal override void DataTypeFromParent(DataType type)
		{
			this._changeTypeFromParent = true;
			this.BaseType = TypeManager.Instance.GetSingleType(type);
			this._changeTypeFromParent = false;
		}

		/// <summary>
		/// Same flag around StringLength; a length below 2 is still refused.
		/// </summary>
		protected internal override void LengthFromParent(uint length)
		{
			this._changeTypeFromParent = true;
			this.StringLength = length;
			this._changeTypeFromParent = false;
		}

		/// <summary>
		/// Recomputes the data-loss flag after every add so the ConfigState follows the element
		/// types.
		/// </summary>
		protected override void _addDataElement(DataElement element)
		{
			base._addDataElement(element);
			this.CheckDataLossPossible();
		}

		protected override void _removeDataElement(DataElement element)
		{
			base._removeDataElement(element);
			this.CheckDataLossPossible();
		}

		/// <summary>
		/// For charts this only ever adds graphs. Oversampling needs one graph named after the
		/// track; otherwise graphs for indices Graphs.Count up to ArrayLength are added. Image
		/// tracks get no lines, and recoloring runs only for non-image tracks.
		/// </summary>
		protected internal override void UpdateGraphs()
		{
			base.UpdateGraphs();
			if(!this.IsImage)
			{ 
				if (IsOversampling && Graphs.Count == 0)
				{
					AddGraph(new ChartingComponent(this.BaseType, this.ChartVisible, this.DrawColor, this.Name));
				}
				else if(!IsOversampling && Graphs.Count < ArrayLength)
				{
					for (int i = Graphs.Count; i < ArrayLength; i++)
					{
						AddGraph(new ChartingComponent(this.BaseType, this.ChartVisible, this.DrawColor, $"{this.Name}[{i}]"));
					}
				}
				this.SetLineColors();
			}
		}

		/// <summary>
		/// Takes the next list color only while DrawColor is still the empty default, so a chosen
		/// color is kept.
		/// </summary>
		public override void SetGraphColors(ColorList colors)
		{
			base.SetGraphColors(colors);
			if (this.DrawColor.IsEmpty)
			{
				this.DrawColor = colors.GetColor();
			}
		}

		/// <summary>
		/// Called only under _cacheLock. The first value at a timestamp creates a cache sized to
		/// the current ArrayLength.
		/// </summary>
		private ValueCache<object> GetValueCache(long time)
		{
			if (!this._timeValues.ContainsKey(time))
			{
				var cache = new ValueCache<object>(this.ArrayLength);
				_timeValues.Add(time, cache);
				return cache;
			}
			return this._timeValues[time];
		}

		/// <summary>
		/// When Insert returns true, the values for that timestamp are pushed and the entry is
		/// dropped. With oversampling, element i is placed at time + CycleTime*i/ArrayLength; for
		/// example CycleTime 10000 and length 4 give offsets 0, 2500, 5000 and 7500. Otherwise
		/// values are pushed only when there is exactly one graph per element; in every case the
		/// entry is removed.
		/// </summary>
		public override void CacheGraphValue(string variable, long time, object value)
		{
			lock (this._cacheLock)
			{
				var cache = this.GetValueCache(time);
				if (cache.Insert(value))
				{
					if (IsOversampling)
					{
						if (Graphs.Count > 0)
						{
							for (int i = 0; i < ArrayLength; i++)
							{
								Graphs[0].CacheSample(time + (long)(this.CycleTime * ((double)i / (double)ArrayLength)), cache[i]);
							}
						}
					}
					else if (Graphs.Count == ArrayLength)
					{
						for (int i = 0; i < Graphs.Count; i++)
						{
							Graphs[i].CacheSample(time, cache[i]);
						}
					}
					this._timeValues.Remove(time);
				}
			}
		}

		/// <summary>
		/// A possible data loss overrides whatever state the base would compute.
		/// </summary>
		protected override void UpdateConfigState()
		{
			if (this.PossibleDataLoss)
			{
				this.ConfigState = TrackConfigState.TypeConflict;
			}
			else
			{
				base.UpdateConfigState();
			}
		}

		/// <summary>
		/// Each failure appends a message starting with CRLF, so several problems accumulate in one
		/// text.
		/// </summary>
		protected internal override bool CheckExportPossible(ref string errorMessage, string parentName)
		{
			bool result = base.CheckExportPossible(ref errorMessage, parentName);

			if (this.DataElements.Count == 0)
			{
				errorMessage += $"\r\nData track {parentName}.{this.Name} does not contain any data";
				result = false;
			}
			if(this.BaseType == null)
			{
				errorMessage += $"\r\nDatatype of {parentName}.{this.Name} is not set.";
				result = false;
			}
			return result;
		}
		#endregion

		#region Overrided Methods



		/// <summary>
		/// BaseType needs its own XML form; every other property uses the base writer.
		/// </summary>
		protected override void WriteProperty(string name, Type type, object val, XmlWriter writer)
		{
			if (name == "BaseType")
			{
				TrackEditorHelper.WriteDataTypeXml(name, this.BaseType, writer);
			}
			else
			{
				base.WriteProperty(name, type, val, writer);
			}
		}

		/// <summary>
		/// Reading goes through the BaseType setter, so validation, notifications and undo
		/// recording all apply.
		/// </summary>
		protected override void ReadXmlProperty(XmlReader reader, PropertyInfo pInfo, string name)
		{
			if (name == "BaseType")
			{
				this.BaseType = TrackEditorHelper.ReadDataTypeXml(name, reader);
			}
			else
			{
				base.ReadXmlProperty(reader, pInfo, name);
			}
		}

		/// <summary>
		/// Values are copied through the setters, so each may be validated or recorded. ArrayLength
		/// and BaseType are set before IsOversampling, so the rebuilt graphs use them. DrawColor
		/// comes last and recolors the finished graphs.
		/// </summary>
		protected override void _SetCopy(MeasurementMemberBase org)
		{
			base._SetCopy(org);
			if (org is ArrayTrack track)
			{
				this.StringLength = track.StringLength;
				this.BaseType = track.BaseType;
				this.ArrayLength = track.ArrayLength;
				this.IsImage = track.IsImage;
				this.IsOversampling = track.IsOversampling;
				this.ImageInfo = track.ImageInfo;
				this.DrawColor = track.DrawColor;
			}
		}


		#endregion
	}
}
