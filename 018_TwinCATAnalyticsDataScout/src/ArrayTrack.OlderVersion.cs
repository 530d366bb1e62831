/*
 * Models a track whose every sample is a fixed-length array of one base type, or an image. It sets
 * up one DataIndexer child as its data store. Each public property uses the same undoable setter:
 * compare, validate through a virtual hook and event, raise changing, assign, raise changed, then
 * append a MeasurementCommand to UndoRedoManager. The change handlers push new settings into the
 * indexers and call UpdateDataLength, which keeps each indexer's byte size equal to element size
 * times ArrayLength. CollectChanges moves values that indexers queued into this track's graph
 * cache and then flushes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using TwinCAT.Measurement;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Analytics.DataScout
{
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Unnötige Unterdrückung entfernen", Justification = "<Ausstehend>")]
  public class ArrayTrack : BaseTrack
  {
    object _cacheLock = new object();


    /// <summary>
    /// Fills backing fields directly, so no undo commands or change events come from these
    /// defaults. The track starts with a string length of 256, a double base type and one
    /// DataIndexer at position 0, so change handlers have an indexer to update.
    /// </summary>
    public ArrayTrack() : base()
    {
      _stringLength = 256;
      _baseType = TypeManager.Instance.GetDoubleType();
      AddContainer(DataIndexer.NewInstance(), 0);
    }


    /// <summary>
    /// Only array symbols change the defaults. Other symbols keep the double type and an
    /// ArrayLength of 0. An array counts as an image when it has exactly one sub symbol with image
    /// info. Otherwise the length comes from integer division, so an element size of 80 with an
    /// 8-byte base type gives ArrayLength 10.
    /// </summary>
    public ArrayTrack(string name, SymbolInfo symbol) : this()
    {
      Name = name;

      if (symbol.TypeInfo.Category == TwinCAT.TargetBrowser.Utilities.DataTypeCategory.Array)
      {
        IsImage = symbol.SubSymbols.Count == 1 && TypeManager.Instance.GetImageInfo(symbol.SubSymbols[0]) != null;

        if (!IsImage)
        {
          BaseType = TypeManager.Instance.GetDataType(symbol.TypeInfo.ScopeType);
          ArrayLength = (uint)symbol.TargetDefinition.ElementSize / BaseType.BufferSize;
        }
      }      
    }


    /// <summary>
    /// Each assignment goes through its undoable setter, so every changed value records a command
    /// and recomputes the data length.
    /// </summary>
    public ArrayTrack(string name, DataType baseType, uint length, uint stringLength) : this()
    {
      Name = name;
      ArrayLength = length;
      IsImage = false;
      BaseType = baseType;
      StringLength = stringLength;
    }


    /// <summary>
    /// Takes every array setting at once. ContainerTrack uses it to clone an existing ArrayTrack's
    /// layout.
    /// </summary>
    public ArrayTrack(string name, DataType baseType, bool isImage, bool isOversampling, uint length, ImageExport imageInfo, uint stringLength) : this()
    {
      Name = name;
      ArrayLength = length;
      IsImage = isImage;
      BaseType = baseType;
      StringLength = stringLength;
      IsOversampling = isOversampling;
      ImageInfo = imageInfo;
    }


    public ArrayTrack(ArrayTrack org)
      : base(org)
    { }

    public ArrayTrack(BaseTrack org)
     : base(org)
    { }


    #region Properties

    DataType _baseType;
    [ReadOnly(false)]
    [Browsable(true)]
    [DisplayName("BaseType")]
    [Description("")]
    [Category("Misc")]
    public DataType BaseType
    {
      get
      {
        return _baseType;
      }
      set
      {
        // A rejected value leaves the field unchanged and drops the command. The undo and redo
        // closures repeat the same changing, assign and changed sequence, so listeners see
        // identical notifications however the value arrives.
        if (_baseType != value)
        {
          MeasurementCommand command = new MeasurementCommand($"{Title}.BaseType <{value}->{_baseType}>", Namespace);

          if (OnBaseTypeValidating(value))
          {
            command.PreValue = _baseType;
            command.SetValue = value;
            command.UndoAction = preVal =>
            {
              OnBeforeBaseTypeChanged();
              _baseType = (DataType)preVal;
              OnBaseTypeChanged();
            };
            command.RedoAction = setVal =>
            {
              OnBeforeBaseTypeChanged();
              _baseType = (DataType)setVal;
              OnBaseTypeChanged();
            };

            // The changing notification is raised only when a previous type exists.
            if (_baseType != null)
            {
              OnBeforeBaseTypeChanged();
            }

            _baseType = value;
            OnBaseTypeChanged();

            // The command is appended only after the new value has been applied and all handlers
            // have run.
            UndoRedoManager.Instance.Append(command);
          }
        }
      }
    }


    /// <summary>
    /// Subscribers can veto a new base type by setting Cancel.
    /// </summary>
    protected internal virtual bool OnBaseTypeValidating(DataType value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);

      this.BaseTypeValidating?.Invoke(this, eventArgs);

      return !eventArgs.Cancel;
    }


    public event EventHandler<ValidatingEventArgs> BaseTypeValidating;


    protected internal virtual void OnBeforeBaseTypeChanged()
    {
      this.RaisePropertyChanging("BaseType");
    }


    public event EventHandler BaseTypeChanged;


    /// <summary>
    /// Keeps one chart graph in step with the base type. It creates the graph if none exists and
    /// updates it if exactly one exists; with two or more graphs it leaves them alone. A null type
    /// removes every graph and skips the data-length update.
    /// </summary>
    protected internal virtual void OnBaseTypeChanged()
    {
      this.BaseTypeChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("BaseType", true);

      if (BaseType != null)
      {
        if (MultiGraphs.Count == 0)
        {
          AddMultigraph(new ChartingComponent(BaseType, ChartVisible, DrawColor, Name));
        }
        else if (MultiGraphs.Count == 1)
        {
          ChartingComponent graph = MultiGraphs.FirstOrDefault();

          graph.DataType = BaseType;
          graph.VisibleDefault = ChartVisible;
          graph.DrawColor = DrawColor;
        }

        UpdateDataLength();

        foreach (BaseIndexer track in DataTracks)
        {
          track.BaseTypeUpdated();
        }
      }
      else if (MultiGraphs.Count > 0)
      {
        // ToArray takes a snapshot, so removing graphs does not change the collection being looped
        // over.
        foreach (ChartingComponent graph in MultiGraphs.ToArray())
        {
          RemoveMultigraph(graph);
        }
      }
    }


    uint _arrayLength;
    [ReadOnly(false)]
    [Browsable(true)]
    [DisplayName("ArrayLength")]
    [Description("")]
    [Category("Misc")]
    public uint ArrayLength
    {
      get
      {
        return _arrayLength;
      }
      set
      {
        if (_arrayLength != value)
        {
          MeasurementCommand command = new MeasurementCommand($"{Title}.ArrayLength <{value}->{_arrayLength}>", Namespace);

          if (OnArrayLengthValidating(value))
          {
            command.PreValue = _arrayLength;
            command.SetValue = value;
            command.UndoAction = preVal =>
            {
              OnBeforeArrayLengthChanged();
              _arrayLength = (uint)preVal;
              OnArrayLengthChanged();
            };
            command.RedoAction = setVal =>
            {
              OnBeforeArrayLengthChanged();
              _arrayLength = (uint)setVal;
              OnArrayLengthChanged();
            };

            OnBeforeArrayLengthChanged();
            _arrayLength = value;
            OnArrayLengthChanged();

            UndoRedoManager.Instance.Append(command);
          }
        }
      }
    }


    protected internal virtual bool OnArrayLengthValidating(uint value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);

      this.ArrayLengthValidating?.Invoke(this, eventArgs);

      return !eventArgs.Cancel;
    }


    public event EventHandler<ValidatingEventArgs> ArrayLengthValidating;


    protected internal virtual void OnBeforeArrayLengthChanged()
    {
      this.RaisePropertyChanging("ArrayLength");
    }


    public event EventHandler ArrayLengthChanged;


    /// <summary>
    /// The cast assumes every data track is a DataIndexer. Each one receives the new length after
    /// the byte size has been recomputed.
    /// </summary>
    protected internal virtual void OnArrayLengthChanged()
    {
      this.ArrayLengthChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("ArrayLength", true);
      UpdateDataLength();

      foreach (BaseIndexer indexer in DataTracks)
      {
        ((DataIndexer)indexer).ArrayLength = ArrayLength;
      }
    }


    uint _stringLength;
    [ReadOnly(false)]
    [Browsable(true)]
    [DisplayName("StringLength")]
    [Description("")]
    [Category("Misc")]
    public uint StringLength
    {
      get
      {
        return _stringLength;
      }
      set
      {
        if (_stringLength != value)
        {
          MeasurementCommand command = new MeasurementCommand($"{Title}.StringLength <{value}->{_stringLength}>", Namespace);

          if (OnStringLengthValidating(value))
          {
            command.PreValue = _stringLength;
            command.SetValue = value;
            command.UndoAction = preVal =>
            {
              OnBeforeStringLengthChanged();
              _stringLength = (uint)preVal;
              OnStringLengthChanged();
            };
            command.RedoAction = setVal =>
            {
              OnBeforeStringLengthChanged();
              _stringLength = (uint)setVal;
              OnStringLengthChanged();
            };

            OnBeforeStringLengthChanged();
            _stringLength = value;
            OnStringLengthChanged();

            UndoRedoManager.Instance.Append(command);
          }
        }
      }
    }


    protected internal virtual bool OnStringLengthValidating(uint value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);

      // Lengths below 2 are cancelled before subscribers run, so a subscriber sees that result and
      // can still change it.
      eventArgs.Cancel = value < 2;

      this.StringLengthValidating?.Invoke(this, eventArgs);

      return !eventArgs.Cancel;
    }


    public event EventHandler<ValidatingEventArgs> StringLengthValidating;


    protected internal virtual void OnBeforeStringLengthChanged()
    {
      this.RaisePropertyChanging("StringLength");
    }


    public event EventHandler StringLengthChanged;


    /// <summary>
    /// String elements take StringLength + 1 bytes, so a new length changes every indexer's size
    /// before the indexers are told.
    /// </summary>
    protected internal virtual void OnStringLengthChanged()
    {
      this.StringLengthChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("StringLength", true);

      UpdateDataLength();

      foreach (BaseIndexer track in DataTracks)
      {
        track.StringLengthUpdated(StringLength);
      }
    }


    bool _isOversampling = false;
    [ReadOnly(false)]
    [Browsable(true)]
    [DisplayName("IsOversampling")]
    [Description("")]
    [Category("Misc")]
    public bool IsOversampling
    {
      get
      {
        return _isOversampling;
      }
      set
      {
        if (_isOversampling != value)
        {
          MeasurementCommand command = new MeasurementCommand($"{Title}.IsOversampling <{value}->{_isOversampling}>", Namespace);

          if (OnIsOversamplingValidating(value))
          {
            command.PreValue = _isOversampling;
            command.SetValue = value;
            command.UndoAction = preVal =>
            {
              OnBeforeIsOversamplingChanged();
              _isOversampling = (bool)preVal;
              OnIsOversamplingChanged();
            };
            command.RedoAction = setVal =>
            {
              OnBeforeIsOversamplingChanged();
              _isOversampling = (bool)setVal;
              OnIsOversamplingChanged();
            };

            OnBeforeIsOversamplingChanged();
            _isOversampling = value;
            OnIsOversamplingChanged();

            UndoRedoManager.Instance.Append(command);
          }
        }
      }
    }


    protected internal virtual bool OnIsOversamplingValidating(bool value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);

      this.IsOversamplingValidating?.Invoke(this, eventArgs);

      return !eventArgs.Cancel;
    }


    public event EventHandler<ValidatingEventArgs> IsOversamplingValidating;


    protected internal virtual void OnBeforeIsOversamplingChanged()
    {
      this.RaisePropertyChanging("IsOversampling");
    }


    public event EventHandler IsOversamplingChanged;


    /// <summary>
    /// Oversampling is not used here beyond passing the flag down to each indexer.
    /// </summary>
    protected internal virtual void OnIsOversamplingChanged()
    {
      this.IsOversamplingChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("IsOversampling", true);

      foreach (BaseIndexer ind in DataTracks)
      {
        ind.IsOversampling = IsOversampling;
      }
    }


    Color _drawColor;
    [ReadOnly(false)]
    [Browsable(true)]
    [DisplayName("DrawColor")]
    [Description("")]
    [Category("Misc")]
    public Color DrawColor
    {
      get
      {
        return _drawColor;
      }
      set
      {
        if (_drawColor != value)
        {
          MeasurementCommand command = new MeasurementCommand($"{Title}.DrawColor <{value}->{_drawColor}>", Namespace);

          if (OnDrawColorValidating(value))
          {
            command.PreValue = _drawColor;
            command.SetValue = value;
            command.UndoAction = preVal =>
            {
              OnBeforeDrawColorChanged();
              _drawColor = (Color)preVal;
              OnDrawColorChanged();
            };
            command.RedoAction = setVal =>
            {
              OnBeforeDrawColorChanged();
              _drawColor = (Color)setVal;
              OnDrawColorChanged();
            };

            if (_drawColor != null)
            {
              OnBeforeDrawColorChanged();
            }

            _drawColor = value;
            OnDrawColorChanged();

            UndoRedoManager.Instance.Append(command);
          }
        }
      }
    }


    protected internal virtual bool OnDrawColorValidating(Color value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
      // Image tracks reject colour changes unless a subscriber clears Cancel.
      eventArgs.Cancel = IsImage;

      this.DrawColorValidating?.Invoke(this, eventArgs);

      return !eventArgs.Cancel;
    }


    public event EventHandler<ValidatingEventArgs> DrawColorValidating;


    protected internal virtual void OnBeforeDrawColorChanged()
    {
      this.RaisePropertyChanging("DrawColor");
    }


    public event EventHandler DrawColorChanged;


    /// <summary>
    /// Only the first graph takes the new colour.
    /// </summary>
    protected internal virtual void OnDrawColorChanged()
    {
      this.DrawColorChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("DrawColor", true);

      ChartingComponent graph = MultiGraphs.FirstOrDefault();

      if (graph != null)
      {
        graph.DrawColor = DrawColor;
      }
    }


    bool _isImage;
    [ReadOnly(false)]
    [Browsable(true)]
    [DisplayName("IsImage")]
    [Description("")]
    [Category("Misc")]
    public bool IsImage
    {
      get
      {
        return _isImage;
      }
      set
      {
        if (_isImage != value)
        {
          MeasurementCommand command = new MeasurementCommand($"{Title}.IsImage <{value}->{_isImage}>", Namespace);

          if (OnIsImageValidating(value))
          {
            command.PreValue = _isImage;
            command.SetValue = value;
            command.UndoAction = preVal =>
            {
              OnBeforeIsImageChanged();
              _isImage = (bool)preVal;
              OnIsImageChanged();
            };
            command.RedoAction = setVal =>
            {
              OnBeforeIsImageChanged();
              _isImage = (bool)setVal;
              OnIsImageChanged();
            };

            OnBeforeIsImageChanged();
            _isImage = value;
            OnIsImageChanged();

            UndoRedoManager.Instance.Append(command);
          }
        }
      }
    }


    protected internal virtual bool OnIsImageValidating(bool value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);

      this.IsImageValidating?.Invoke(this, eventArgs);

      return !eventArgs.Cancel;
    }


    public event EventHandler<ValidatingEventArgs> IsImageValidating;


    protected internal virtual void OnBeforeIsImageChanged()
    {
      this.RaisePropertyChanging("IsImage");
    }


    public event EventHandler IsImageChanged;


    /// <summary>
    /// Toggling image mode recomputes the data length.
    /// </summary>
    protected internal virtual void OnIsImageChanged()
    {
      this.IsImageChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("IsImage", true);
      UpdateDataLength();
    }


    ImageExport _imageInfo;
    [ReadOnly(true)]
    [Browsable(false)]
    [DisplayName("ImageInfo")]
    [Description("")]
    [Category("Misc")]
    public ImageExport ImageInfo
    {
      get
      {
        return _imageInfo;
      }
      set
      {
        if (_imageInfo != value)
        {
          MeasurementCommand command = new MeasurementCommand($"{Title}.ImageInfo <{value}->{_imageInfo}>", Namespace);

          if (OnImageInfoValidating(value))
          {
            command.PreValue = _imageInfo;
            command.SetValue = value;
            command.UndoAction = preVal =>
            {
              OnBeforeImageInfoChanged();
              _imageInfo = (ImageExport)preVal;
              OnImageInfoChanged();
            };
            command.RedoAction = setVal =>
            {
              OnBeforeImageInfoChanged();
              _imageInfo = (ImageExport)setVal;
              OnImageInfoChanged();
            };
            
            _imageInfo = value;
            OnImageInfoChanged();

            UndoRedoManager.Instance.Append(command);
          }
        }
      }
    }


    protected internal virtual bool OnImageInfoValidating(ImageExport value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);

      this.ImageInfoValidating?.Invoke(this, eventArgs);

      return !eventArgs.Cancel;
    }


    public event EventHandler<ValidatingEventArgs> ImageInfoValidating;


    protected internal virtual void OnBeforeImageInfoChanged()
    {
      this.RaisePropertyChanging("ImageInfo");
    }


    public event EventHandler ImageInfoChanged;


    protected internal virtual void OnImageInfoChanged()
    {
      this.ImageInfoChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("ImageInfo", true);
    }

    #endregion


    #region Track Management

    /// <summary>
    /// When visible, the editor shows source "0" with ArrayLength entries; when hidden, the source
    /// is null and the length is 0.
    /// </summary>
    protected override void UpdateEditorVisible()
    {
      EditorSource = EditorVisible ? "0" : null;
      EditorLength = EditorVisible ? ArrayLength : 0;
    }
    

    protected internal override void DataTypeUpdatedFromSource()
    {
      UpdateBaseType();
    }


    /// <summary>
    /// ContainerTrack calls this to push its array element type down to this child.
    /// </summary>
    protected internal override void DataTypeFromParent(DataType type)
    {
      BaseType = type;
    }


    /// <summary>
    /// A parent's length is applied as this track's string length.
    /// </summary>
    protected internal override void LengthFromParent(uint length)
    {
      StringLength = length;
    }


    /// <summary>
    /// Computes the byte size of one sample and writes it to every sub track, each cast to
    /// DataIndexer. An empty track first gets a new indexer. A base type without a scope type uses
    /// StringLength + 1 bytes per element, otherwise BufferSize. For example, 10 doubles of 8 bytes
    /// give 80, and 4 strings of length 256 give 257 × 4 = 1028. Undo restores the first indexer's
    /// previous size, or 0, to every indexer.
    /// </summary>
    void UpdateDataLength()
    {
      MeasurementCommand command = new MeasurementCommand($"Update array info of '{Title}'.", Namespace);

      if (SubTracks.Count == 0)
      {
        AddContainer(DataIndexer.NewInstance(), 0);
      }

      uint oldDataLength = SubTracks.OfType<DataIndexer>().FirstOrDefault()?.DataLength ?? 0;

      command.PreValue = oldDataLength;
      uint newDataLength = BaseType.ScopeType == null ? StringLength + 1 : BaseType.BufferSize;
      newDataLength *= ArrayLength;
      command.SetValue = newDataLength;
      command.UndoAction = preVal =>
      {
        foreach (DataIndexer indexer in SubTracks)
        {
          indexer.DataLength = (uint)preVal;
        }
      };
      command.RedoAction = setVal =>
      {
        foreach (DataIndexer indexer in SubTracks)
        {
          indexer.DataLength = (uint)setVal;
        }
      };

      foreach (DataIndexer indexer in SubTracks)
      {
        indexer.DataLength = newDataLength;
      }

      UndoRedoManager.Instance.Append(command, false);
    }
    

    /// <summary>
    /// Takes the type from the first track variable. With no variables the base type stays as it
    /// is.
    /// </summary>
    void UpdateBaseType()
    {
      if (TrackVariables.Count > 0)
      {
        Variable elem = TrackVariables.First();

        if (elem != null)
        {
          BaseType = TypeManager.Instance.GetSingleType(elem.DataType);
        }
      }
    }


    /// <summary>
    /// Under _updateLock, a pending ClearNames request clears names on every indexer once. For each
    /// indexer whose ChartVisible delegate reports a graph index, a graph with that index is added
    /// if missing. Queued values are cached under an empty key and the queue is cleared. Flush runs
    /// outside the lock, and only when something changed.
    /// </summary>
    protected internal override void CollectChanges()
    {
      bool changes = false;
      lock (_updateLock)
      {
        if (ClearNames != null)
        {
          foreach (BaseIndexer ind in DataTracks)
          {
            ind.ClearNames();
          }

          ClearNames = null;
          changes = true;
        }
        
        foreach (BaseIndexer ind in DataTracks)
        {
          int index;

          if (ind.ChartVisible != null && ind.ChartVisible(out index))
          {
            ChartingComponent graph = MultiGraphs.FirstOrDefault(x => x.GraphIndex == index);

            if (graph == null)
            {
              graph = new ChartingComponent(BaseType, ChartVisible, DrawColor, Name, index);
              AddMultigraph(graph);
              changes = true;
            }
          }

          if (ind.PendingValues != null && ind.PendingValues.Count > 0)
          {
            foreach (KeyValuePair<long, object> pair in ind.PendingValues)
            {
              CacheGraphValue(string.Empty, pair.Key, pair.Value);
            }

            changes = true;
            ind.PendingValues.Clear();
          }
        }
      }

      if (changes)
      {
        Flush();
      }
    }


    /// <summary>
    /// Adds its own error to the base result, because an array cannot be exported without an
    /// element type.
    /// </summary>
    protected internal override bool CheckExportPossible(ref string errorMessage, string parentName)
    {
      bool exportPossible = base.CheckExportPossible(ref errorMessage, parentName);
      if (BaseType == null)
      {
        errorMessage += "\r\nCannot export " + parentName + "." + Name + " without base type.";
        exportPossible = false;
      }

      return exportPossible;
    }


    /// <summary>
    /// When initialization ends, the base type and data length are derived again before the base
    /// handler runs.
    /// </summary>
    protected internal override void OnInitializingChanged()
    {
      if (!Initializing)
      {
        UpdateBaseType();
        UpdateDataLength();
      }

      base.OnInitializingChanged();
    }


    /// <summary>
    /// Runs after the base copy. Each assignment goes through its undoable setter, so each can
    /// trigger its own data-length update.
    /// </summary>
    protected override void _SetCopy(MeasurementMemberBase org)
    {
      base._SetCopy(org);

      ArrayTrack orgSingle = org as ArrayTrack;

      if (orgSingle != null)
      {
        ArrayLength = orgSingle.ArrayLength;
        StringLength = orgSingle.StringLength;
        BaseType = orgSingle.BaseType;
        IsImage = orgSingle.IsImage;
        ImageInfo = orgSingle.ImageInfo;
      }
    }


    /// <summary>
    /// While reading XML, the layout comes from the variable's total data length. For example, 80
    /// bytes with an 8-byte base type gives ArrayLength 10. For types without a scope type,
    /// StringLength becomes the data length minus 1; otherwise it takes the type's buffer size.
    /// </summary>
    protected override void AddVariableChanged(Variable var)
    {
      base.AddVariableChanged(var);

      UpdateBaseType();

      if (onReadXML)
      {
        ArrayLength = (uint)(var.DataLength / BaseType.BufferSize);
        StringLength = (BaseType.ScopeType == null) ? (uint)(var.DataLength - 1) : BaseType.BufferSize;
      }
    }

    #endregion
  }
}
