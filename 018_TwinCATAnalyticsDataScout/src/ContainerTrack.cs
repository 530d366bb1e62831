/*
 * Groups child tracks either as a struct or as an array of uniform elements. ContainerType,
 * ArrayType, ArrayClassification and StringLength decide how children are typed. In array mode the
 * type and string length are pushed down through DataTypeFromParent and LengthFromParent. The
 * _changeTypeFromParent flag lets an array-element container accept those pushes while still
 * rejecting direct edits. CanBeArray is recomputed whenever children are added, removed or
 * restructured. When IsOversampling is on, each child's graph values are intercepted, buffered per
 * child in _trackValues under _cacheLock, and interleaved into this container's single graph.
 * Every property uses the undoable setter pattern recorded in UndoRedoManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Drawing;

using System.ComponentModel;

using System.Xml;
using System.Xml.Serialization;

using TwinCAT.Measurement;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;
using System.Drawing.Imaging;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

namespace TwinCAT.Analytics.DataScout
{
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Unnötige Unterdrückung entfernen", Justification = "<Ausstehend>")]
  public class ContainerTrack : BaseTrack
  {
    object _cacheLock = new object();


    /// <summary>
    /// The string length goes into the field, so it records no undo command. CanBeArray uses its
    /// setter and starts out true.
    /// </summary>
    public ContainerTrack()
    {
      _stringLength = 256;
      CanBeArray = true;
    }


    public ContainerTrack(string name, ContainerTypes containerType) : this()
    {
      Name = name;
      ContainerType = containerType;
    }


    /// <summary>
    /// Array symbols set the container to array mode and take their element type from the symbol.
    /// Any other symbol makes a struct named after its type. ContainerType is set before ArrayType.
    /// With no children yet, the container-type handler finds no type to infer, so the explicit
    /// ArrayType assignment supplies it.
    /// </summary>
    public ContainerTrack(string name, SymbolInfo symbol) : this()
    {
      Name = name;

      if (symbol.TypeInfo.Category == TwinCAT.TargetBrowser.Definition.DataTypeCategory.Array)
      {
        ContainerType = ContainerTypes.Array;
        ArrayType = TypeManager.Instance.GetArrayType(symbol);
      }
      else
      {
        ContainerType = ContainerTypes.Struct;
        StructName = symbol.TypeInfo?.Name;
      }
    }


    public ContainerTrack(ContainerTrack org)
      : base(org)
    { }


    #region Properties

    ContainerTypes _containerType;
    public ContainerTypes ContainerType
    {
      get
      {
        return _containerType;
      }
      set
      {
        // The value is applied before the command is appended, and the undo and redo closures
        // repeat the same changing and changed notifications. A cancelled validation leaves the
        // field and the undo history untouched.
        if (_containerType != value)
        {
          MeasurementCommand command = new MeasurementCommand($"{Title}.ContainerType <{value}->{_containerType}>", Namespace);

          if (OnContainerTypeValidating(value))
          {
            command.PreValue = _containerType;
            command.SetValue = value;
            command.UndoAction = preVal =>
            {
              OnBeforeContainerTypeChanged();
              _containerType = (ContainerTypes)preVal;
              OnContainerTypeChanged();
            };
            command.RedoAction = setVal =>
            {
              OnBeforeContainerTypeChanged();
              _containerType = (ContainerTypes)setVal;
              OnContainerTypeChanged();
            };

            OnBeforeContainerTypeChanged();
            _containerType = value;
            OnContainerTypeChanged();

            UndoRedoManager.Instance.Append(command);
          }
        }
      }
    }


    /// <summary>
    /// An array element may change its container type only while its parent is pushing a type.
    /// UpdateCanBeArray runs first, so a switch to Array is judged against the current children.
    /// </summary>
    protected internal virtual bool OnContainerTypeValidating(ContainerTypes value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
      eventArgs.Cancel = IsArrayElement && !_changeTypeFromParent;

      UpdateCanBeArray();

      if (!CanBeArray && value == ContainerTypes.Array)
      {
        eventArgs.Cancel = true;
      }

      this.ContainerTypeValidating?.Invoke(this, eventArgs);

      return !eventArgs.Cancel;
    }


    public event EventHandler<ValidatingEventArgs> ContainerTypeValidating;


    protected internal virtual void OnBeforeContainerTypeChanged()
    {
      this.RaisePropertyChanging("ContainerType");
    }


    public event EventHandler ContainerTypeChanged;


    /// <summary>
    /// In array mode the element type is inferred from the first child when unset, or pushed to the
    /// children when set. The classification is then recomputed, and reset to Undefined for a
    /// struct. Every child's IsArrayElement flag is updated before the structure change is
    /// announced.
    /// </summary>
    protected internal virtual void OnContainerTypeChanged()
    {
      this.ContainerTypeChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("ContainerType", true);

      if (ContainerType == ContainerTypes.Array)
      {
        if (ArrayType == null)
        {
          FindArrayType();
        }
        else
        {
          UpdateSubTrackTypes();
        }
      }

      ClassifyArrayType();      

      foreach (BaseTrack track in SubTracks)
      {
        track.IsArrayElement = ContainerType == ContainerTypes.Array;
      }

      RaiseStructureChanged();
    }

    
    bool _canBeArray;
    [XmlIgnore]
    public bool CanBeArray
    {
      get
      {
        return _canBeArray;
      }
      protected set
      {
        if (_canBeArray != value)
        {
          MeasurementCommand command = new MeasurementCommand($"{Title}.CanBeArray <{value}->{_canBeArray}>", Namespace);

          if (OnCanBeArrayValidating(value))
          {
            command.PreValue = _canBeArray;
            command.SetValue = value;
            command.UndoAction = preVal =>
            {
              OnBeforeCanBeArrayChanged();
              _canBeArray = (bool)preVal;
              OnCanBeArrayChanged();
            };
            command.RedoAction = setVal =>
            {
              OnBeforeCanBeArrayChanged();
              _canBeArray = (bool)setVal;
              OnCanBeArrayChanged();
            };

            OnBeforeCanBeArrayChanged();
            _canBeArray = value;
            OnCanBeArrayChanged();

            UndoRedoManager.Instance.Append(command);
          }
        }
      }
    }


    protected internal virtual bool OnCanBeArrayValidating(bool value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
      eventArgs.Cancel = false;

      this.CanBeArrayValidating?.Invoke(this, eventArgs);

      return !eventArgs.Cancel;
    }


    public event EventHandler<ValidatingEventArgs> CanBeArrayValidating;


    protected internal virtual void OnBeforeCanBeArrayChanged()
    {
      this.RaisePropertyChanging("CanBeArray");
    }


    public event EventHandler CanBeArrayChanged;


    /// <summary>
    /// A container that can no longer be an array is turned back into a struct.
    /// </summary>
    protected internal virtual void OnCanBeArrayChanged()
    {
      this.CanBeArrayChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("CanBeArray", true);

      if (!CanBeArray && ContainerType == ContainerTypes.Array)
      {
        ContainerType = ContainerTypes.Struct;
      }
    }


    DataType _arrayType;
    public DataType ArrayType
    {
      get
      {
        return _arrayType;
      }
      set
      {
        if (_arrayType != value)
        {
          MeasurementCommand command = new MeasurementCommand($"{Title}.ArrayType <{value}->{_arrayType}>", Namespace);

          if (OnArrayTypeValidating(value))
          {
            command.PreValue = _arrayType;
            command.SetValue = value;
            command.UndoAction = preVal =>
            {
              OnBeforeArrayTypeChanged();
              _arrayType = (DataType)preVal;
              OnArrayTypeChanged();
            };
            command.RedoAction = setVal =>
            {
              OnBeforeArrayTypeChanged();
              _arrayType = (DataType)setVal;
              OnArrayTypeChanged();
            };

            if (_arrayType != null)
            {
              OnBeforeArrayTypeChanged();
            }

            _arrayType = value;
            OnArrayTypeChanged();

            UndoRedoManager.Instance.Append(command);
          }
        }
      }
    }


    /// <summary>
    /// Uses the same parent-only guard as ContainerType, so array elements follow their parent's
    /// type.
    /// </summary>
    protected internal virtual bool OnArrayTypeValidating(DataType value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
      eventArgs.Cancel = IsArrayElement && !_changeTypeFromParent;

      this.ArrayTypeValidating?.Invoke(this, eventArgs);

      return !eventArgs.Cancel;
    }


    public event EventHandler<ValidatingEventArgs> ArrayTypeValidating;


    protected internal virtual void OnBeforeArrayTypeChanged()
    {
      this.RaisePropertyChanging("ArrayType");
    }


    public event EventHandler ArrayTypeChanged;


    /// <summary>
    /// Every graph takes the new type before the children are retyped.
    /// </summary>
    protected internal virtual void OnArrayTypeChanged()
    {
      this.ArrayTypeChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("ArrayType", true);

      foreach (ChartingComponent graph in Graphs)
      {
        graph.DataType = ArrayType;
      }

      UpdateSubTrackTypes();
    }


    bool _isOversampling;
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


    /// <summary>
    /// Oversampling is allowed only for arrays classified as SinglePrimitive, whatever value is
    /// requested, unless a subscriber clears Cancel.
    /// </summary>
    protected internal virtual bool OnIsOversamplingValidating(bool value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);

      if (ContainerType != ContainerTypes.Array || ArrayClassification != ArrayClass.SinglePrimitive)
      {
        eventArgs.Cancel = true;
      }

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
    /// Turning oversampling on creates an empty buffer per child, clears each child and hooks its
    /// value and refresh events. It then adds this container's graph and rebuilds chart data. An
    /// empty or all-zero colour is replaced by the first SingleTrack's colour, or Cyan. Turning it
    /// off unhooks the children, lets each rebuild its own chart, removes this container's graphs
    /// and drops the buffers under the lock.
    /// </summary>
    protected internal virtual void OnIsOversamplingChanged()
    {
      this.IsOversamplingChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("IsOversampling", true);

      if (IsOversampling)
      {
        _trackValues = new Dictionary<BaseTrack, Dictionary<long, object>>();

        foreach (BaseTrack t in SubTracks)
        {
          t.Clear();
          t.RedirectGraphValues += Oversampling_Track_RedirectGraphValues;
          t.RefreshChartData += Oversampling_Track_RefreshChartData;
          lock (_cacheLock)
          {
            _trackValues.Add(t, new Dictionary<long, object>());
          }
        }

        if (DrawColor.IsEmpty || (DrawColor.A == 0 && DrawColor.R == 0 && DrawColor.G == 0 && DrawColor.B == 0))
        {
          DrawColor = SubTracks.OfType<SingleTrack>().FirstOrDefault()?.DrawColor ?? Color.Cyan;
        }

        UpdateGraphs();
        UpdateChartData();
      }
      else
      {
        foreach (BaseTrack t in SubTracks)
        {
          t.RedirectGraphValues -= Oversampling_Track_RedirectGraphValues;
          t.RefreshChartData -= Oversampling_Track_RefreshChartData;
          t.UpdateChartData();
        }

        UpdateGraphs();
        lock (_cacheLock)
        {
          _trackValues = null;
        }
      }
    }


    /// <summary>
    /// After the base update, an oversampled container ends with at least one graph of the array
    /// type, and a non-oversampled one has none.
    /// </summary>
    protected internal override void UpdateGraphs()
    {
      base.UpdateGraphs();

      if (IsOversampling)
      {
        if (Graphs.Count == 0)
        {
          AddGraph(new ChartingComponent(ArrayType, ChartVisible, DrawColor, Name));
        }
      }
      else
      {
        foreach (ChartingComponent graph in Graphs.ToArray())
        {
          RemoveGraph(graph);
        }
      }
    }


    /// <summary>
    /// Holds, per hooked child, the values it reported, keyed by time. It is null whenever
    /// oversampling is off.
    /// </summary>
    Dictionary<BaseTrack, Dictionary<long, object>> _trackValues;
    /// <summary>
    /// Set after a Flush event has been handled and cleared by every newly cached value. When
    /// several children send Flush for the same batch, only the first one merges.
    /// </summary>
    bool _checkedFlush;

    private void Oversampling_Track_RefreshChartData(object sender, EventArgs e)
    {
      UpdateChartData();
    }


    /// <summary>
    /// Events from unknown senders, or while oversampling is off, are ignored. CachValue buffers
    /// the value for its child, and Dictionary.Add throws if that child repeats a time. Flush
    /// interleaves every time that all children have reported into this container's cache. Clear
    /// empties that child's buffer and this container.
    /// </summary>
    private void Oversampling_Track_RedirectGraphValues(object sender, RedirectValueEventArgs e)
    {
      BaseTrack track = sender as BaseTrack;

      if (track != null && _trackValues != null)
      {
        if (e.RedirectedAction == RedirectValueEventArgs.EventType.CachValue)
        {
          lock (_cacheLock)
          {
            if (_trackValues != null && _trackValues.ContainsKey(track))
            {
              _trackValues[track].Add(e.Time, e.Value);
              _checkedFlush = false;
            }
          }
        }
        else if (e.RedirectedAction == RedirectValueEventArgs.EventType.Flush)
        {
          if (!_checkedFlush)
          {
            bool hasValue = false;

            lock (_cacheLock)
            {
              // Oversampling may have been switched off, or the child removed, since the check
              // above.
              Dictionary<long, object> dic;

              if (_trackValues != null && _trackValues.TryGetValue(track, out dic) && dic.Count > 0)
              {
                // Times are merged in ascending order, taken from the sending child's buffer. The
                // step between the first two times becomes the slot width for interleaving.
                long[] keys = dic.Keys.OrderBy(x => x).ToArray();
                long offset = 10000;

                if (keys.Length > 1)
                {
                  offset = keys[1] - keys[0];
                }

                foreach (long time in keys)
                {
                  // Merging stops at the first time some child has not reported yet. Later times
                  // wait for a future flush, so output stays in time order.
                  if (!_trackValues.Values.All(x => x.ContainsKey(time)))
                  {
                    break;
                  }

                  long now = time;

                  // Children are placed in TrackOrder, evenly spaced within one slot. With 4
                  // children and times 0 and 10000, the offset is 10000 and the step 2500, so the
                  // values land at 0, 2500, 5000 and 7500.
                  foreach (BaseTrack t in _trackValues.Keys.OrderBy(x => x.TrackOrder))
                  {
                    CacheGraphValue(string.Empty, now, _trackValues[t][time]);
                    now += offset / _trackValues.Count;
                    hasValue = true;
                  }

                  // A merged time is removed from every buffer, so it is never emitted twice.
                  foreach (Dictionary<long, object> vals in _trackValues.Values)
                  {
                    vals.Remove(time);
                  }
                }
              }
            }

            // Flush runs outside the lock, and only if at least one value was written.
            if (hasValue)
            {
              Flush();
            }
          }

          _checkedFlush = true;
        }
        else if (e.RedirectedAction == RedirectValueEventArgs.EventType.Clear)
        {
          lock (_cacheLock)
          {
            if (_trackValues != null && _trackValues.ContainsKey(track))
            {
              _trackValues[track].Clear();
            }
          }

          Clear();
        }
      }
    }


    Color _drawColor;
    [RefreshProperties(RefreshProperties.All)]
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
    /// The colour applies to every graph of this container.
    /// </summary>
    protected internal virtual void OnDrawColorChanged()
    {
      this.DrawColorChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("DrawColor", true);

      foreach (ChartingComponent graph in Graphs)
      {
        graph.DrawColor = DrawColor;
      }
    }


    private uint _stringLength;
    [RefreshProperties(RefreshProperties.All)]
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


    /// <summary>
    /// Combines the parent-only guard for array elements with a minimum length of 2.
    /// </summary>
    protected internal virtual bool OnStringLengthValidating(uint value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
      eventArgs.Cancel = (IsArrayElement && !_changeTypeFromParent) || value < 2;

      this.StringLengthValidating?.Invoke(this, eventArgs);

      return !eventArgs.Cancel;
    }


    public event EventHandler<ValidatingEventArgs> StringLengthValidating;


    protected internal virtual void OnBeforeStringLengthChanged()
    {
      this.RaisePropertyChanging("StringLength");
    }


    public event EventHandler StringLengthChanged;


    protected internal virtual void OnStringLengthChanged()
    {
      this.StringLengthChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("StringLength", true);

      UpdateSubTrackLengths();
    }


    bool _collapsed;
    public bool Collapsed
    {
      get
      {
        return _collapsed;
      }
      set
      {
        if (_collapsed != value)
        {
          MeasurementCommand command = new MeasurementCommand($"{Title}.Collapsed <{value}->{_collapsed}>", Namespace);

          if (OnCollapsedValidating(value))
          {
            command.PreValue = _collapsed;
            command.SetValue = value;
            command.UndoAction = preVal =>
            {
              OnBeforeCollapsedChanged();
              _collapsed = (bool)preVal;
              OnCollapsedChanged();
            };
            command.RedoAction = setVal =>
            {
              OnBeforeCollapsedChanged();
              _collapsed = (bool)setVal;
              OnCollapsedChanged();
            };

            OnBeforeCollapsedChanged();
            _collapsed = value;
            OnCollapsedChanged();


            UndoRedoManager.Instance.Append(command);
          }
        }
      }
    }


    protected internal virtual bool OnCollapsedValidating(bool value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
      eventArgs.Cancel = false;

      this.CollapsedValidating?.Invoke(this, eventArgs);

      return !eventArgs.Cancel;
    }


    public event EventHandler<ValidatingEventArgs> CollapsedValidating;


    protected internal virtual void OnBeforeCollapsedChanged()
    {
      this.RaisePropertyChanging("Collapsed");
    }


    public event EventHandler CollapsedChanged;


    /// <summary>
    /// EditorVisibleChanging brackets the update of the children. Here each child's visibility
    /// follows Collapsed alone, while UpdateEditorVisible also takes this container's own
    /// visibility into account.
    /// </summary>
    protected internal virtual void OnCollapsedChanged()
    {
      EditorVisibleChanging = true;
      this.CollapsedChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("Collapsed", true);

      foreach (BaseTrack track in SubTracks)
      {
        track.EditorVisible = !Collapsed;
      }

      EditorVisibleChanging = false;
    }


    string _structName;
    [RefreshProperties(RefreshProperties.All)]
    [ReadOnly(false)]
    [Browsable(true)]
    [DisplayName("StructName")]
    [Description("")]
    [Category("Misc")]
    public string StructName
    {
      get
      {
        return _structName;
      }
      set
      {
        if (_structName != value)
        {
          MeasurementCommand command = new MeasurementCommand($"{Title}.StructName <{value}->{_structName}>", Namespace);
      
          if (OnStructNameValidating(value))
          {
            command.PreValue = _structName;
            command.SetValue = value;
            command.UndoAction = preVal =>
            {
              OnBeforeStructNameChanged();
              _structName = (string)preVal;
              OnStructNameChanged();
            };
            command.RedoAction = setVal =>
            {
              OnBeforeStructNameChanged();
              _structName = (string)setVal;
              OnStructNameChanged();
            };

            if (_structName != null)
            {
              OnBeforeStructNameChanged();
            }

            _structName = value;
            OnStructNameChanged();
      
            UndoRedoManager.Instance.Append(command);
          }
        }
      }
    }


    /// <summary>
    /// Subscribers run first, then the name checker. If the checker alters the name, this change is
    /// cancelled and the setter is re-entered with the corrected name, which goes through
    /// validation again.
    /// </summary>
    protected internal virtual bool OnStructNameValidating(string value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);

      this.StructNameValidating?.Invoke(this, eventArgs);

      string n = value;
      TrackEditorHelper.CheckNameValidity(ref n);

      if (n != value)
      {
        eventArgs.Cancel = true;
        StructName = n;
      }

      return !eventArgs.Cancel;
    }


    public event EventHandler<ValidatingEventArgs> StructNameValidating;


    protected internal virtual void OnBeforeStructNameChanged()
    {
      this.RaisePropertyChanging("StructName");
    }


    public event EventHandler StructNameChanged;


    protected internal virtual void OnStructNameChanged()
    {
      this.StructNameChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("StructName", true);
    }


    ArrayClass _arrayClassification;
    [RefreshProperties(RefreshProperties.All)]
    [ReadOnly(false)]
    [Browsable(true)]
    [DisplayName("ArrayClassification")]
    [Description("")]
    [Category("Misc")]
    public ArrayClass ArrayClassification
    {
      get
      {
        return _arrayClassification;
      }
      // Private, so only ClassifyArrayType and _SetCopy assign it.
      private set
      {
        if (_arrayClassification != value)
        {
          MeasurementCommand command = new MeasurementCommand($"{Title}.ArrayClassification <{value}->{_arrayClassification}>", Namespace);
      
          if (OnArrayClassificationValidating(value))
          {
            command.PreValue = _arrayClassification;
            command.SetValue = value;
            command.UndoAction = preVal =>
            {
              OnBeforeArrayClassificationChanged();
              _arrayClassification = (ArrayClass)preVal;
              OnArrayClassificationChanged();
            };
            command.RedoAction = setVal =>
            {
              OnBeforeArrayClassificationChanged();
              _arrayClassification = (ArrayClass)setVal;
              OnArrayClassificationChanged();
            };

            OnBeforeArrayClassificationChanged();
            _arrayClassification = value;
            OnArrayClassificationChanged();
      
            UndoRedoManager.Instance.Append(command);
          }
        }
      }
    }


    protected internal virtual bool OnArrayClassificationValidating(ArrayClass value)
    {
      ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);

      this.ArrayClassificationValidating?.Invoke(this, eventArgs);

      return !eventArgs.Cancel;
    }


    public event EventHandler<ValidatingEventArgs> ArrayClassificationValidating;


    protected internal virtual void OnBeforeArrayClassificationChanged()
    {
      this.RaisePropertyChanging("ArrayClassification");
    }


    public event EventHandler ArrayClassificationChanged;


    protected internal virtual void OnArrayClassificationChanged()
    {
      this.ArrayClassificationChanged?.Invoke(this, EventArgs.Empty);
      this.RaisePropertyChanged("ArrayClassification", true);
    }

    #endregion


    #region Element Generation

    /// <summary>
    /// Starts from true and runs the child check only outside initialization and when not already
    /// an array. So this method never clears the flag while ContainerType is Array.
    /// </summary>
    private void UpdateCanBeArray()
    {
      bool canArray = true;

      if (!Initializing && ContainerType != ContainerTypes.Array)
      {
        CheckCanBeArray(ref canArray);
      }

      CanBeArray = canArray;
    }


    /// <summary>
    /// Compares the first child with every child, itself included, using array rules rather than
    /// struct-member rules. With no children the flag stays as passed in.
    /// </summary>
    void CheckCanBeArray(ref bool canArray)
    {
      BaseTrack track = SubTracks.FirstOrDefault();

      if (track != null)
      {
        foreach (BaseTrack subTrack in SubTracks)
        {
          if (!track.CanBeInArrayOf(subTrack, false))
          {
            canArray = false;
            break;
          }
        }
      }
    }


    /// <summary>
    /// Struct containers do not retype their children. Arrays retype every child, then push
    /// lengths.
    /// </summary>
    private void UpdateSubTrackTypes()
    {
      if (ContainerType == ContainerTypes.Array)
      {
        foreach (BaseTrack sub in SubTracks)
        {
          sub.DataTypeFromParent(ArrayType);
        }

        UpdateSubTrackLengths();
      }
    }


    /// <summary>
    /// Lengths are pushed only when the element type has an adjustable size.
    /// </summary>
    private void UpdateSubTrackLengths()
    {
      if (ContainerType == ContainerTypes.Array && ArrayType != null && ArrayType.AdjustableSize)
      {
        foreach (BaseTrack track in SubTracks)
        {
          track.LengthFromParent(StringLength);
        }
      }
    }


    /// <summary>
    /// Classifies only an array whose classification is still Undefined, from its first child: a
    /// SingleTrack gives SinglePrimitive and an ArrayTrack gives MultiPrimitive. A struct child
    /// gives SingleStruct. An array child gives MultiPrimitive or MultiStruct depending on whether
    /// its element type has a scope type, and stays Undefined when that type is null. Once set, the
    /// classification stays until the container becomes a struct, which resets it. Children are
    /// retyped whenever a first child exists.
    /// </summary>
    private void ClassifyArrayType()
    {
      BaseTrack track = SubTracks.FirstOrDefault();
      
      if (ContainerType == ContainerTypes.Array && ArrayClassification == ArrayClass.Undefined)
      {
        if (track != null)
        {
          switch (track)
          {
            case SingleTrack _:
              ArrayClassification = ArrayClass.SinglePrimitive;
              break;
            case ArrayTrack _:
              ArrayClassification = ArrayClass.MultiPrimitive;
              break;
            case ContainerTrack container:
              if (container.ContainerType == ContainerTypes.Array)
              {
                if (container.ArrayType != null)
                {
                  if (container.ArrayType.ScopeType.HasValue)
                  {
                    ArrayClassification = ArrayClass.MultiPrimitive;
                  }
                  else
                  {
                    ArrayClassification = ArrayClass.MultiStruct;

                    // A nested struct array needs the struct-array element type, so a missing or
                    // plain struct type is replaced.
                    if (ArrayType == null || ArrayType == TypeManager.Instance.GetStructType())
                    {
                      ArrayType = TypeManager.Instance.GetStructArrayType();
                    }
                  }
                }
              }
              else
              {
                ArrayClassification = ArrayClass.SingleStruct;
              }
              break;
            case MultiTrack multi:
              if (multi.ExportAs == MultiExport.Struct)
              {
                ArrayClassification = ArrayClass.SingleStruct;
              }
              else if (multi.ExportAs == MultiExport.Array)
              {
                if (multi.ExportArrayType?.ScopeType != null)
                {
                  ArrayClassification = ArrayClass.MultiPrimitive;
                }
                else
                {
                  ArrayClassification = ArrayClass.MultiStruct;
                }
              }
              else
              {
                // A MultiTrack exported neither as struct nor as array is classified by its first
                // variable. A container variable with a scope type gives MultiPrimitive, one
                // without gives MultiStruct, and a plain variable gives SinglePrimitive. No
                // variables leaves it Undefined.
                Variable elem = multi.TrackVariables.FirstOrDefault();

                if (elem != null)
                {
                  if (elem is ContainerVariable var)
                  {
                    if (var.DataType?.ScopeType != null)
                    {
                      ArrayClassification = ArrayClass.MultiPrimitive;
                    }
                    else
                    {
                      ArrayClassification = ArrayClass.MultiStruct;
                    }
                  }
                  else
                  {
                    ArrayClassification = ArrayClass.SinglePrimitive;
                  }
                }
              }
              break;
          }
          
          UpdateSubTrackTypes();
        }
      }
      else if (ContainerType == ContainerTypes.Struct)
      {
        ArrayClassification = ArrayClass.Undefined;
      }
    }
    

    /// <summary>
    /// Infers the element type from the first child's kind and export settings. Where no scope type
    /// is known, the default Scope2DataType value is passed on. Classification always follows.
    /// </summary>
    private void FindArrayType()
    {
      BaseTrack track = SubTracks.FirstOrDefault();

      if (track != null)
      {
        if (track is SingleTrack s)
        {
          ArrayType = s.DataType;
        }
        else if (track is ArrayTrack a)
        {
          if (a.BaseType?.ScopeType is Scope2DataType t)
          {
            ArrayType = TypeManager.Instance.GetArrayType(t);
          }
        }
        else if (track is ContainerTrack container)
        {
          if (container.ContainerType == ContainerTypes.Array)
          {
            ArrayType = TypeManager.Instance.GetArrayType(container.ArrayType?.ScopeType ?? default);
          }
          else
          {
            ArrayType = TypeManager.Instance.GetStructType();
          }
        }
        else if (track is MultiTrack twinTrack)
        {
          if (twinTrack.ExportAs == MultiExport.Struct)
          {
            ArrayType = TypeManager.Instance.GetStructType();
          }
          else if (twinTrack.ExportAs == MultiExport.Array)
          {
            ArrayType = TypeManager.Instance.GetArrayType(twinTrack.ExportArrayType?.ScopeType ?? default);
          }
          else
          {
            Variable var = twinTrack.TrackVariables.FirstOrDefault();

            if (var != null)
            {
              if (var is ContainerVariable multi)
              {
                ArrayType = TypeManager.Instance.GetArrayType(multi.DataType?.ScopeType ?? default);
              }
              else
              {
                ArrayType = var.DataType;
              }
            }
          }
        }
      }

      ClassifyArrayType();
    }


    /// <summary>
    /// A struct always gets a new single track, and so does an array of single primitives. Other
    /// array kinds add a copy of their element structure instead.
    /// </summary>
    public void AddSingleSub()
    {
      if (ContainerType == ContainerTypes.Array)
      {
        if (ArrayClassification == ArrayClass.SinglePrimitive)
        {
          AddNewSingle();
        }
        else
        {
          AddContainerSub();
        }
      }
      else
      {
        AddNewSingle();
      }
    }

    /// <summary>
    /// A struct gets a new struct child. An array duplicates its first child's layout only for
    /// MultiPrimitive, SingleStruct or MultiStruct classifications; Undefined and SinglePrimitive
    /// arrays add nothing here.
    /// </summary>
    public void AddContainerSub()
    {
      if (ContainerType == ContainerTypes.Array)
      {
        if (ArrayClassification == ArrayClass.MultiPrimitive ||
          ArrayClassification == ArrayClass.SingleStruct ||
          ArrayClassification == ArrayClass.MultiStruct)
        {
          AddNewArrayArray(this);
        }
      }
      else
      {
        AddNewContainer();
      }
    }

    /// <summary>
    /// New single tracks default to the double type.
    /// </summary>
    void AddNewSingle()
    {
      SingleTrack sub = new SingleTrack("Track");
      sub.DataType = TypeManager.Instance.GetDoubleType();
      AddTrack(sub);
    }

    void AddNewContainer()
    {
      ContainerTrack sub = new ContainerTrack("Container", ContainerTypes.Struct);
      AddTrack(sub);
    }

    /// <summary>
    /// An empty container has no layout to copy, so nothing is added. The parent stays Initializing
    /// while the copy is built, so Compatible accepts it and CanBeArray is rechecked only once. The
    /// finally block restores the flag even if the copy throws.
    /// </summary>
    void AddNewArrayArray(ContainerTrack parent)
    {
      BaseTrack track = SubTracks.FirstOrDefault();

      if (track != null)
      {
        try
        {
          parent.Initializing = true;
          AddNewArrayArray(parent, track);
        }
        finally
        {
          parent.Initializing = false;
        }
      }
    }

    /// <summary>
    /// Copies structure only: names, types and nested children, recursively, but no data elements.
    /// Child kinds other than the four handled here are skipped.
    /// </summary>
    void AddNewArrayArray(ContainerTrack parent, BaseTrack copy)
    {
      if (copy is ContainerTrack ccopy)
      {
        ContainerTrack sub = new ContainerTrack(ccopy.Name, ccopy.ContainerType);
        sub.ArrayType = ccopy.ArrayType;

        try
        {
          sub.Initializing = true;

          foreach (BaseTrack track in ccopy.SubTracks)
          {
            AddNewArrayArray(sub, track);
          }
        }
        finally
        {
          sub.Initializing = false;
        }

        parent.AddTrack(sub);
      }
      else if (copy is SingleTrack scopy)
      {
        SingleTrack tmp = new SingleTrack(scopy.Name);
        tmp.DataType = scopy.DataType;

        parent.AddTrack(tmp);
      }
      else if (copy is MultiTrack mcopy)
      {
        MultiTrack tmp = new MultiTrack(mcopy.TrackVariables, mcopy.Name);
        parent.AddTrack(tmp);
      }
      else if (copy is ArrayTrack acopy)
      {
        ArrayTrack tmp = new ArrayTrack(acopy.Name, acopy.BaseType, acopy.IsImage, acopy.IsOversampling, acopy.ArrayLength, acopy.ImageInfo, acopy.StringLength);
        parent.AddTrack(tmp);
      }
    }


    /// <summary>
    /// Graph names follow the container name.
    /// </summary>
    protected override void OnNameChanged()
    {
      base.OnNameChanged();

      foreach (ChartingComponent graph in Graphs)
      {
        graph.Name = Name;
      }
    }

    protected override void UpdateEditorVisible()
    {
      foreach (BaseTrack track in SubTracks)
      {
        track.EditorVisible = EditorVisible && !Collapsed;
      }
    }


    bool _changeTypeFromParent = false;
    /// <summary>
    /// The flag stays set for the whole method, so the guarded validators accept the pushed values.
    /// The struct type makes a struct. The struct-array type makes an array of that type, or of
    /// plain structs when not multi-classified. Any other type makes an array. The classification
    /// then picks the final element type, and Undefined keeps the current one.
    /// </summary>
    protected internal override void DataTypeFromParent(DataType type)
    {
      _changeTypeFromParent = true;

      if (type == TypeManager.Instance.GetStructType())
      {
        ContainerType = ContainerTypes.Struct;
      }
      else if (type == TypeManager.Instance.GetStructArrayType())
      {
        if (ArrayClassification == ArrayClass.MultiPrimitive ||
          ArrayClassification == ArrayClass.MultiStruct)
        {
          ContainerType = ContainerTypes.Array;
          ArrayType = type;
        }
        else
        {
          ContainerType = ContainerTypes.Array;
          ArrayType = TypeManager.Instance.GetStructType();
        }
      }
      else
      {
        ContainerType = ContainerTypes.Array;
      }

      if (ContainerType == ContainerTypes.Array)
      {
        if (ArrayClassification == ArrayClass.SinglePrimitive)
        {
          ArrayType = TypeManager.Instance.GetSingleType(type);
        }
        else if (ArrayClassification == ArrayClass.SingleStruct)
        {
          ArrayType = TypeManager.Instance.GetStructType();
        }
        else if (ArrayClassification != ArrayClass.Undefined)
        {
          ArrayType = type;
        }
      }

      _changeTypeFromParent = false;
    }


    /// <summary>
    /// Uses the same flag bracket, so an array element accepts its parent's string length.
    /// </summary>
    protected internal override void LengthFromParent(uint length)
    {
      _changeTypeFromParent = true;
      StringLength = length;
      _changeTypeFromParent = false;
    }

    #endregion
    

    #region Track Events

    /// <summary>
    /// Adding, removing or restructuring a child can change whether the children still form a valid
    /// array.
    /// </summary>
    protected override void Track_TrackAdded(object sender, BaseTrack e)
    {
      base.Track_TrackAdded(sender, e);

      UpdateCanBeArray();
    }


    protected override void Track_TrackRemoved(object sender, BaseTrack e)
    {
      base.Track_TrackRemoved(sender, e);
      
      UpdateCanBeArray();
    }


    protected override void Track_StructureChanged(object sender, EventArgs e)
    {
      base.Track_StructureChanged(sender, e);

      UpdateCanBeArray();
    }

    #endregion


    #region Structure Management
    
    /// <summary>
    /// Tracks are compared through their variable form.
    /// </summary>
    public override bool Compatible(BaseTrack track)
    {
      return Compatible(track.ConvertToVariables());
    }


    /// <summary>
    /// Incompatible tracks are ignored. Editor visibility and IsArrayElement are set before the
    /// base add. An already typed array then pushes its element type and length into the new child.
    /// Classification runs afterward so a first child can define it, and an oversampling container
    /// hooks the child into its buffers.
    /// </summary>
    public override void AddTrack(BaseTrack track)
    {
      if (Compatible(track))
      {
        track.EditorVisible = !Collapsed && EditorVisible;
        track.IsArrayElement = ContainerType == ContainerTypes.Array;
        
        base.AddTrack(track);
        
        UpdateCanBeArray();

        if (ContainerType == ContainerTypes.Array && 
          ArrayClassification != ArrayClass.Undefined && 
          ArrayType != null)
        {
          track.DataTypeFromParent(ArrayType);

          if (ArrayType.AdjustableSize)
          {
            track.LengthFromParent(StringLength);
          }
        }

        ClassifyArrayType();

        if (IsOversampling)
        {
          track.Clear();
          track.RedirectGraphValues += Oversampling_Track_RedirectGraphValues;
          track.RefreshChartData += Oversampling_Track_RefreshChartData;

          lock (_cacheLock)
          {
            if (_trackValues != null)
            {
              _trackValues.Add(track, new Dictionary<long, object>());
            }
          }
        }
      }
    }


    /// <summary>
    /// Unhooking always runs, since removing a handler that was never added has no effect on a .NET
    /// event. The child's buffer is dropped under the lock.
    /// </summary>
    public override void RemoveTrack(BaseTrack track)
    {
      base.RemoveTrack(track);

      track.RedirectGraphValues -= Oversampling_Track_RedirectGraphValues;
      track.RefreshChartData -= Oversampling_Track_RefreshChartData;

      lock (_cacheLock)
      {
        if (_trackValues != null && _trackValues.ContainsKey(track))
        {
          _trackValues.Remove(track);
        }
      }

      UpdateCanBeArray();
    }


    /// <summary>
    /// Acts only while initializing or when the symbols cannot be combined. In merge mode, one
    /// MultiTrack is built per target definition. Otherwise each symbol becomes an ArrayTrack, a
    /// nested ContainerTrack or a SingleTrack. An image symbol logs a warning and ends the whole
    /// insertion early, with SubTracksChanging reset first.
    /// </summary>
    public override void InsertDataElement(SymbolInfoCollection symbols, bool merge, int index)
    {
      SubTracksChanging = true;

      if (Initializing || !SymbolsCombinable(symbols))
      {
        if (merge)
        {
          foreach (IGrouping<TwinCAT.Scope2.Communications.TargetDefinitions.TargetDefinition_InputSource, SymbolInfo> group in symbols.GroupBy(x => x.TargetDefinition))
          {
            SymbolInfoCollection sColl = new SymbolInfoCollection(group.ToList());
            List<Variable> vars = TrackEditorHelper.ParseVariables(sColl, true);

            if (Compatible(vars))
            {
              MultiTrack multi = new MultiTrack(vars, TrackEditorHelper.FindParentName(symbols));

              AddTrack(multi);
              multi.AddDataElement(sColl, merge);
            }
          }
        }
        else
        {
          foreach (SymbolInfo symbol in symbols)
          {
            if (DataTypeConverter.IsImage(symbol.TypeInfo.ScopeType))
            {
              RaiseMessage($"{symbol.Name} - Image types are currently not supported as track data type.", MessageEventArgs.MessageType.Warning);
              SubTracksChanging = false;
              return;
            }

            if (symbol.SubSymbols.Count > 0)
            {
              Variable subVar = ParseVariable(symbol, false);

              if (subVar != null && Compatible(new Variable[] { subVar }))
              {
                if (TrackEditorHelper.IsSingleArray(symbol))
                {
                  ArrayTrack array = new ArrayTrack(symbol.ShortName(), symbol);

                  try
                  {
                    // The new child is kept Initializing while it is added and filled, so its own
                    // Compatible check accepts the incoming elements.
                    array.Initializing = true;
                    AddTrack(array);
                    array.AddDataElement(new SymbolInfoCollection(new List<SymbolInfo>() { symbol }), merge);
                  }
                  finally
                  {
                    array.Initializing = false;
                  }

                  continue;
                }

                ContainerTrack container = new ContainerTrack(symbol.ShortName(), symbol);

                try
                {
                  container.Initializing = true;
                  AddTrack(container);
                  container.AddDataElement(symbol.SubSymbols, merge);
                }
                finally
                {
                  container.Initializing = false;
                }

                // An array of single primitives placed inside a struct is switched to oversampling
                // at once.
                if (ContainerType == ContainerTypes.Struct &&
                  container.ContainerType == ContainerTypes.Array &&
                  container.ArrayClassification == ArrayClass.SinglePrimitive)
                {
                  container.IsOversampling = true;
                }
              }
            }
            else
            {
              // A leaf symbol becomes a track only when some handler reports a data source for its
              // target. The data element spans that source's start and end time and uses the
              // symbol's cycle time.
              FindSourceEventArgs eventArgs = new FindSourceEventArgs(symbol.TargetDefinition);
              RaiseFindSource(eventArgs);

              if (eventArgs.SourceFound)
              {
                Variable var = ParseVariable(symbol, true);

                if (var != null && Compatible(new Variable[] { var }))
                {
                  SingleTrack tmpTrack = new SingleTrack(symbol.ShortName());
                  DataElement data = new DataElement(var, eventArgs.Source, eventArgs.StartTime, eventArgs.EndTime, symbol.CycleTime);

                  AddTrack(tmpTrack);
                  tmpTrack.AddDataElement(data);
                }
              }
            }
          }          
        }   
      }
      
      SubTracksChanging = false;
    }


    /// <summary>
    /// Containers never hold data elements directly, only child tracks.
    /// </summary>
    public override bool Compatible(DataElement element)
    {
      return false;
    }


    /// <summary>
    /// Everything is accepted while initializing or reading XML. Otherwise the container must be
    /// modifiable. A struct that is an array element accepts nothing. An array accepts only
    /// non-container variables, and only when classified SinglePrimitive. A free struct accepts
    /// anything.
    /// </summary>
    public override bool Compatible(IEnumerable<Variable> symbols)
    {
      if (Initializing || onReadXML)
      {
        return true;
      }

      if (CanBeModified)
      {
        if (IsArrayElement && ContainerType == ContainerTypes.Struct)
        {
          return false;
        }

        if (ContainerType == ContainerTypes.Array)
        {
          if (ArrayClassification == ArrayClass.SinglePrimitive)
          {
            if (symbols.Any(x => x is ContainerVariable))
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }

        return true;
      }

      return false;
    }


    /// <summary>
    /// Produces one container variable typed by ArrayType in array mode, otherwise as a struct.
    /// Each child then adds itself into that variable.
    /// </summary>
    public override IEnumerable<Variable> ConvertToVariables()
    {
      DataType type;

      if (ContainerType == ContainerTypes.Array)
      {
        type = ArrayType;
      }
      else
      {
        type = TypeManager.Instance.GetStructType();
      }
      
      ContainerVariable containerVar = new ContainerVariable(Name, type, StructName, ContainerType == ContainerTypes.Array);

      foreach (BaseTrack track in SubTracks)
      {        
        track.ConvertToVariables(containerVar);
      }

      return new List<Variable>() { containerVar };
    }


    /// <summary>
    /// The base call runs first, so nested structs are registered before this one. A struct reuses
    /// the name of any already registered struct with equal layout. Otherwise it takes its own
    /// name, made unique against the existing keys, and registers itself.
    /// </summary>
    public override void DistinctStructNames(ref Dictionary<string, IEnumerable<Variable>> structures)
    {
      base.DistinctStructNames(ref structures);

      if (ContainerType == ContainerTypes.Struct)
      {
        IEnumerable<Variable> container = ConvertToVariables();

        foreach (var pair in structures)
        {
          if (TrackEditorHelper.EqualStructure(container, pair.Value))
          {
            StructName = pair.Key;
            return;
          }
        }

        if (StructName == null)
        {
          StructName = Name;
        }

        string name = StructName;
        TrackEditorHelper.CheckNameValidity(structures.Keys, ref name);

        if (name != StructName)
        {
          StructName = name;
        }

        structures.Add(StructName, container);
      }
    }


    /// <summary>
    /// Two containers match when their type and child count agree and each child of this container
    /// pairs with a different child of the other. Struct members must also share names. An array of
    /// single primitives also matches an ArrayTrack whose length equals the child count, so 3
    /// single children match an ArrayTrack of length 3.
    /// </summary>
    public override bool CanBeInArrayOf(BaseTrack compare, bool isStructMember)
    {
      ContainerTrack container = compare as ContainerTrack;

      if (container != null && container.ContainerType == ContainerType && container.SubTracks.Count == SubTracks.Count)
      {
        if (isStructMember && compare.Name != Name)
        {
          return false;
        }

        List<BaseTrack> remainingCompare = container.SubTracks.ToList();
        List<BaseTrack> remainingThis = SubTracks.ToList();

        while (remainingThis.Count > 0)
        {
          BaseTrack track = remainingThis[0];

          // Matching is greedy. Each matched child is removed from both lists, so it cannot be
          // paired twice.
          BaseTrack match = remainingCompare.FirstOrDefault(x => track.CanBeInArrayOf(x, container.ContainerType == ContainerTypes.Struct));

          if (match == null)
          {
            return false;
          }

          remainingThis.Remove(track);
          remainingCompare.Remove(match);          
        }

        return true;
      }

      ArrayTrack arr = compare as ArrayTrack;

      if (arr != null && ContainerType == ContainerTypes.Array)
      {
        if (ArrayClassification == ArrayClass.SinglePrimitive)
        {
          if (isStructMember && compare.Name != Name)
          {
            return false;
          }

          if (arr.ArrayLength == (uint)SubTracks.Count)
          {
            return true;
          }
        }
      }

      return false;
    }


    /// <summary>
    /// An oversampled container picks the one child whose slot matches the fractional marker
    /// position. With 4 children, 12.6 gives round(2.4) = 2, and 12.9 gives round(3.6) = 4, which
    /// wraps to 0.
    /// </summary>
    protected override void GetMarkerValueTracks(ref List<BaseTrack> tracks, TrackMarker marker)
    {
      if (IsOversampling)
      {
        if (ChartVisible && SubTracks.Count > 0)
        {
          double part = marker.DisplayPosition % 1;
          int index = ((int)Math.Round(SubTracks.Count * part)) % SubTracks.Count;

          BaseTrack ct = SubTracks[index];

          if (ct != null)
          {
            tracks.Add(ct);
          }
        }
      }
      else
      {
        base.GetMarkerValueTracks(ref tracks, marker);
      }
    }

    #endregion


    #region Initialization and serialization
    
    /// <summary>
    /// Runs the base handler first, then rechecks CanBeArray once initialization has finished.
    /// </summary>
    protected internal override void OnInitializingChanged()
    {
      base.OnInitializingChanged();

      if (!Initializing)
      {
        UpdateCanBeArray();
      }
    }


    /// <summary>
    /// ArrayType is written and read through the data-type XML helpers rather than the generic
    /// property path.
    /// </summary>
    protected override void WriteProperty(string name, Type type, object val, XmlWriter writer)
    {
      if (name == "ArrayType")
      {
        TrackEditorHelper.WriteDataTypeXml(name, ArrayType, writer);
      }
      else
      {
        base.WriteProperty(name, type, val, writer);
      }
    }


    protected override void ReadXmlProperty(XmlReader reader, PropertyInfo pInfo, string name)
    {
      if (name == "ArrayType")
      {
        ArrayType = TrackEditorHelper.ReadDataTypeXml(name, reader);
      }
      else
      {
        base.ReadXmlProperty(reader, pInfo, name);
      }
    }


    /// <summary>
    /// An empty container cannot be exported. An array container must also pass the CanBeArray
    /// check, which runs here even for arrays.
    /// </summary>
    protected internal override bool CheckExportPossible(ref string errorMessage, string parentName)
    {
      bool exportPossible = base.CheckExportPossible(ref errorMessage, parentName);

      if (SubTracks.Count == 0)
      {
        errorMessage += "\r\nContainer " + parentName + "." + Name + " does not contain any tracks.";
        exportPossible = false;
      }

      bool canArray = true;
      CheckCanBeArray(ref canArray);

      if (ContainerType == ContainerTypes.Array && !canArray)
      {
        errorMessage += "\r\nCannot export " + parentName + "." + Name + " as array.";
        exportPossible = false;
      }

      return exportPossible;
    }


    /// <summary>
    /// The order matters. ArrayClassification is copied before ContainerType, so the classification
    /// step triggered by the type change keeps it, since it only classifies when Undefined.
    /// IsOversampling is copied after both, because its validation requires an array classified as
    /// SinglePrimitive.
    /// </summary>
    protected override void _SetCopy(MeasurementMemberBase org)
    {
      base._SetCopy(org);

      ContainerTrack groupOrg = org as ContainerTrack;

      if (groupOrg != null)
      {
        ArrayClassification = groupOrg.ArrayClassification;
        ArrayType = groupOrg.ArrayType;
        CanBeArray = groupOrg.CanBeArray;
        Collapsed = groupOrg.Collapsed;
        ContainerType = groupOrg.ContainerType;
        StructName = groupOrg.StructName;
        StringLength = groupOrg.StringLength;
        IsOversampling = groupOrg.IsOversampling;
        DrawColor = groupOrg.DrawColor;
      }
    }
    #endregion
  }
}
