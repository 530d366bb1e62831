/*
 * Groups several variables into one track that can be exported as loose variables, as one array or
 * as one struct. Input variables are flattened, stripped of a shared name prefix, given valid
 * names and cloned into the track list. Each clone's graphs are registered with the track, and
 * CheckArrayPossible then decides whether array export is allowed. ExportAs, CanBeArray,
 * ExportArrayType and StructName all follow one pattern: validate, raise changing, assign, raise
 * changed, then append an undoable MeasurementCommand. During XML reading, AddMember diverts
 * parsed variables into a temporary list that ReadSubMembers hands to SetTrackVariables, and
 * incoming samples reach graphs by matching graph names against the end of the sample's variable
 * name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Reflection;
using System.Collections.ObjectModel;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.Scope2.Communications;
using TwinCAT.IoT.Communication;
using TwinCAT.Measurement.Export.Utilities;
using TwinCAT.TargetBrowser.Utilities;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

namespace TwinCAT.Analytics.DataScout
{
  public class MultiTrack : BaseTrack
  {
    /// <summary>
    /// Export layout chosen by ConvertToVariables: Parentless returns the variables as they are,
    /// Array wraps them in an array container, and any other value wraps them in a struct
    /// container.
    /// </summary>
    MultiExport _exportAs;
    /// <summary>
    /// Set only through CheckArrayPossible, after the track variables change, or when copying from
    /// another track.
    /// </summary>
    bool _canBeArray;
    /// <summary>
    /// Element type of the array container; when ExportAs switches to Array it is taken from the
    /// first track variable.
    /// </summary>
    DataType _exportArrayType;
    string _structName;

    /// <summary>
    /// Holds clones made by SetTrackVariables, never the caller's own instances; exposed read-only
    /// through TrackVariables.
    /// </summary>
    List<Variable> _trackVariables;
    /// <summary>
    /// Non-null only while ReadSubMembers runs, so that AddMember collects deserialized variables
    /// here instead of passing them to the base class.
    /// </summary>
    List<Variable> _readVariables;

    #region constructors
    public MultiTrack() : base()
    {
      _trackVariables = new List<Variable>();
    }

    public MultiTrack(IEnumerable<Variable> variables, string name) : base(name)
    {
      _trackVariables = new List<Variable>();
      SetTrackVariables(variables);
    }

    public MultiTrack(MultiTrack org) : base(org)
    { }
    #endregion

    #region properties
    public MultiExport ExportAs
    {
      get { return _exportAs; }
      set
      {
        if (_exportAs != value)
        {
          // The command title names the track, then the new value, then the old value.
          MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.ExportAs <{1}->{2}>", Title, value, _exportAs), Namespace);
          // If a handler cancels, the field stays unchanged and no undo command is recorded.
          if (OnExportAsValidating(value))
          {
            cmd.PreValue = _exportAs;
            cmd.SetValue = value;
            // Undo and redo replay the same changing and changed notifications as a direct
            // assignment, so listeners see identical events either way.
            cmd.UndoAction = delegate (object preVal)
            {
              OnBeforeExportAsChanged();
              _exportAs = (MultiExport)preVal;
              OnExportAsChanged();
            };
            cmd.RedoAction = delegate (object setVal)
            {
              OnBeforeExportAsChanged();
              _exportAs = (MultiExport)setVal;
              OnExportAsChanged();
            };
            OnBeforeExportAsChanged();
            _exportAs = value;
            OnExportAsChanged();
            // The command is appended only after the change has already been applied; appending it
            // does not apply it a second time.
            UndoRedoManager.Instance.Append(cmd);
          }
        }
      }
    }
    protected internal virtual bool OnExportAsValidating(MultiExport value)
    {
      ValidatingEventArgs e = new ValidatingEventArgs(value);
      e.Cancel = false;
      this.ExportAsValidating?.Invoke(this, e);
      return !e.Cancel;
    }
    public event EventHandler<ValidatingEventArgs> ExportAsValidating;

    protected internal virtual void OnBeforeExportAsChanged()
    {
      RaisePropertyChanging("ExportAs");
    }
    public event EventHandler ExportAsChanged;

    protected internal virtual void OnExportAsChanged()
    {
      this.ExportAsChanged?.Invoke(this, EventArgs.Empty);
      RaisePropertyChanged("ExportAs", true);
      // Switching to Array seeds the element type from the first track variable; with no
      // variables, ExportArrayType keeps its previous value.
      if (ExportAs == MultiExport.Array)
      {
        if (_trackVariables.Count > 0)
          ExportArrayType = _trackVariables.First().DataType;
      }
      // Raised on every ExportAs change, whatever the new mode.
      RaiseStructureChanged();
    }

    public bool CanBeArray
    {
      get { return _canBeArray; }
      // Protected setter: outside code reads CanBeArray, while the track derives it from its
      // variables.
      protected set
      {
        if (_canBeArray != value)
        {
          MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.CanBeArray <{1}->{2}>", this.Title, value, _canBeArray), Namespace);
          if (OnCanBeArrayValidating(value))
          {
            cmd.PreValue = _canBeArray;
            cmd.SetValue = value;
            cmd.UndoAction = delegate (object preVal)
            {
              OnBeforeCanBeArrayChanged();
              _canBeArray = (bool)preVal;
              OnCanBeArrayChanged();
            };
            cmd.RedoAction = delegate (object setVal)
            {
              OnBeforeCanBeArrayChanged();
              _canBeArray = (bool)setVal;
              OnCanBeArrayChanged();
            };
            OnBeforeCanBeArrayChanged();
            _canBeArray = value;
            OnCanBeArrayChanged();
            UndoRedoManager.Instance.Append(cmd);
          }
        }
      }
    }
    protected internal virtual bool OnCanBeArrayValidating(bool value)
    {
      ValidatingEventArgs e = new ValidatingEventArgs(value);
      e.Cancel = false;
      this.CanBeArrayValidating?.Invoke(this, e);
      return !e.Cancel;
    }
    public event EventHandler<ValidatingEventArgs> CanBeArrayValidating;

    protected internal virtual void OnBeforeCanBeArrayChanged()
    {
      RaisePropertyChanging("CanBeArray");
    }
    public event EventHandler CanBeArrayChanged;

    protected internal virtual void OnCanBeArrayChanged()
    {
      this.CanBeArrayChanged?.Invoke(this, EventArgs.Empty);
      RaisePropertyChanged("CanBeArray", true);
    }

    public DataType ExportArrayType
    {
      get { return _exportArrayType; }
      set
      {
        if (_exportArrayType != value)
        {
          MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.ExportArrayType <{1}->{2}>", this.Title, value, _exportArrayType), Namespace);
          if (OnExportArrayTypeValidating(value))
          {
            cmd.PreValue = _exportArrayType;
            cmd.SetValue = value;
            cmd.UndoAction = delegate (object preVal)
            {
              OnBeforeExportArrayTypeChanged();
              _exportArrayType = (DataType)preVal;
              OnExportArrayTypeChanged();
            };
            cmd.RedoAction = delegate (object setVal)
            {
              OnBeforeExportArrayTypeChanged();
              _exportArrayType = (DataType)setVal;
              OnExportArrayTypeChanged();
            };
            if (_exportArrayType != null)
              OnBeforeExportArrayTypeChanged();
            _exportArrayType = value;
            OnExportArrayTypeChanged();
            UndoRedoManager.Instance.Append(cmd);
          }
        }
      }
    }
    protected internal virtual bool OnExportArrayTypeValidating(DataType value)
    {
      ValidatingEventArgs e = new ValidatingEventArgs(value);
      // Cancel starts out as IsArrayElement, so a track that is an array element rejects the
      // change unless a handler resets Cancel to false.
      e.Cancel = this.IsArrayElement;
      this.ExportArrayTypeValidating?.Invoke(this, e);
      return !e.Cancel;
    }
    public event EventHandler<ValidatingEventArgs> ExportArrayTypeValidating;

    protected internal virtual void OnBeforeExportArrayTypeChanged()
    {
      RaisePropertyChanging("ExportArrayType");
    }
    public event EventHandler ExportArrayTypeChanged;

    protected internal virtual void OnExportArrayTypeChanged()
    {
      this.ExportArrayTypeChanged?.Invoke(this, EventArgs.Empty);
      RaisePropertyChanged("ExportArrayType", true);
    }

    [Browsable(true), DisplayName("StructName"), Description(""), Category("Misc"), ReadOnly(false), RefreshProperties(RefreshProperties.All)]
    public string StructName
    {
      get { return _structName; }
      set
      {
        if (_structName != value)
        {
          MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.StructName <{1}->{2}>", this.Title, value, _structName), Namespace);
          if (OnStructNameValidating(value))
          {
            cmd.PreValue = _structName;
            cmd.SetValue = value;
            cmd.UndoAction = delegate (object preVal)
            {
              OnBeforeStructNameChanged();
              _structName = (string)preVal;
              OnStructNameChanged();
            };
            cmd.RedoAction = delegate (object setVal)
            {
              OnBeforeStructNameChanged();
              _structName = (string)setVal;
              OnStructNameChanged();
            };
            if (_structName != null)
              OnBeforeStructNameChanged();
            _structName = value;
            OnStructNameChanged();
            UndoRedoManager.Instance.Append(cmd);
          }
        }
      }
    }
    protected internal virtual bool OnStructNameValidating(string value)
    {
      ValidatingEventArgs e = new ValidatingEventArgs(value);
      StructNameValidating?.Invoke(this, e);
      string checkName = value;
      // CheckNameValidity may rewrite the name in place; if it changed anything, this assignment
      // is cancelled and the corrected name is assigned through the setter instead.
      TrackEditorHelper.CheckNameValidity(ref checkName);
      if (checkName != value)
      {
        e.Cancel = true;
        StructName = checkName;
      }
      return !e.Cancel;
    }
    public event EventHandler<ValidatingEventArgs> StructNameValidating;

    protected internal virtual void OnBeforeStructNameChanged()
    {
      RaisePropertyChanging("StructName");
    }
    public event EventHandler StructNameChanged;

    protected internal virtual void OnStructNameChanged()
    {
      this.StructNameChanged?.Invoke(this, EventArgs.Empty);
      RaisePropertyChanged("StructName", true);
    }
    #endregion

    #region public member
    public ReadOnlyCollection<Variable> TrackVariables
    {
      get
      {
        // Callers get a read-only view, so adding variables has to go through SetTrackVariables.
        return _trackVariables.AsReadOnly();
      }
    }

    #endregion

    #region private member
    /// <summary>
    /// Array export needs every variable to share the first one's DataType and none to be a
    /// ContainerVariable. When the first type has no fixed size, or is null, StringLength must
    /// match as well; two variables of one type with lengths 80 and 20 therefore give false.
    /// </summary>
    void CheckArrayPossible()
    {
      bool possible = false;
      if ((_trackVariables != null) && (_trackVariables.Count > 0))
      {
        Variable first = _trackVariables.First();
        if (first is ContainerVariable)
          CanBeArray = false;
        else
        {
          if (first.DataType?.AdjustableSize == false)
          {
            possible = _trackVariables.All(x => ((x.DataType == first.DataType) && !(x is ContainerVariable)));
          }
          else
            possible = _trackVariables.All(x => ((x.DataType == first.DataType) && (x.StringLength == first.StringLength) && !(x is ContainerVariable)));
        }
      }
      // With no variables, possible stays false, so CanBeArray ends up false.
      CanBeArray = possible;
    }

    /// <summary>
    /// Adds clones of the given variables to the track; existing entries are kept, so callers that
    /// want a fresh list replace _trackVariables first.
    /// </summary>
    void SetTrackVariables(IEnumerable<Variable> variables)
    {
      // Empty input returns at once, without touching the list or re-evaluating CanBeArray.
      if (variables.Count() > 0)
      {
        var flattend = TrackEditorHelper.FlattenSymbols(variables);
        // The name prefix shared by all flattened symbols is counted in levels, and that many
        // leading levels are cut from each name.
        int starting = TrackEditorHelper.FindEqualParentNames(flattend.Select(x => x.Name).ToArray());
        if (starting > 0)
        {
          foreach (Variable v in flattend)
          {
            var mem = (MeasurementMemberBase)v;
            mem.Name = TrackEditorHelper.CutStartingLevel(mem.Name, starting);
          }
        }

        foreach (Variable var in variables)
        {
          // ArrayVariable inputs are reported as errors and skipped, while the remaining variables
          // are still added.
          if (var is ArrayVariable)
          {
            RaiseMessage(string.Format("{0} - Image types are currently not supported as track data type.", ((MeasurementMemberBase)var).Name), MessageEventArgs.MessageType.Error);
          }
          else
          {
            string checkName = ((MeasurementMemberBase)var).Name;
            TrackEditorHelper.CheckNameValidity(ref checkName);
            ((MeasurementMemberBase)var).Name = checkName;
            // The track keeps a displayable clone; the clone inherits the track's ChartVisible
            // setting when it supports chart visibility.
            Variable clone = var.CloneDisplayable();
            IChartVisibility mem = clone as IChartVisibility;
            if (mem != null)
              mem.ChartVisible = ChartVisible;
            _trackVariables.Add(clone);
            AddGraphsOfVariable(clone);
          }
        }
        // Array eligibility is recomputed over the whole list, including variables added by
        // earlier calls.
        CheckArrayPossible();
      }
    }

    /// <summary>
    /// Registers graphs recursively: a DisplayVariable contributes its refreshed display component,
    /// and a ContainerVariable recurses into each sub-variable.
    /// </summary>
    void AddGraphsOfVariable(Variable variable)
    {
      DisplayVariable display = variable as DisplayVariable;
      if (display != null)
      {
        display.UpdateGraphs();
        AddGraph(display.DisplayComponent);
      }
      ContainerVariable container = variable as ContainerVariable;
      if (container != null)
      {
        foreach (Variable subvar in container.SubVariables)
          AddGraphsOfVariable(subvar);
      }
    }

    void SetGraphColors(Variable variable, Measurement.Scope.API.Model.ColorList colors)
    {
      DisplayVariable display = variable as DisplayVariable;
      if (display != null)
      {
        // Only empty colours are filled, so colours already set stay as they are.
        if (display.DrawColor.IsEmpty)
          display.DrawColor = colors.GetColor();
      }
      ContainerVariable container = variable as ContainerVariable;
      if (container != null)
      {
        foreach (Variable subvar in container.SubVariables)
          SetGraphColors(subvar, colors);
      }
    }

    /// <summary>
    /// True if compare is a literal suffix of full, or if it is a suffix once both strings have
    /// gone through CheckNameValidity, so raw names still match their corrected forms.
    /// </summary>
    bool SimilarEndsWith(string full, string compare)
    {
      if (full.EndsWith(compare))
        return true;
      string checkFull = full;
      TrackEditorHelper.CheckNameValidity(ref checkFull);
      string checkCompare = compare;
      TrackEditorHelper.CheckNameValidity(ref checkCompare);
      if (checkFull.EndsWith(checkCompare))
        return true;
      return false;
    }
    #endregion

    #region protected members
    public bool ContainsStringVariable()
    {
      foreach (var track in _trackVariables)
      {
        if (track.ContainsString())
          return true;
      }
      return false;
    }

    /// <summary>
    /// _readVariables is set before the base reader runs, so AddMember collects the variables it
    /// reads. They are then cloned into the track, and the field is reset so later AddMember calls
    /// reach the base class again.
    /// </summary>
    protected override void ReadSubMembers(XmlReader reader, PropertyInfo pInfo, string name)
    {
      _readVariables = new List<Variable>();
      base.ReadSubMembers(reader, pInfo, name);
      SetTrackVariables(_readVariables);
      _readVariables = null;
    }

    public override void AddMember(MeasurementMemberBase add)
    {
      Variable var = add as Variable;
      // Non-variable members, and any member added outside XML reading, fall through to the base
      // implementation.
      if ((var != null) && (_readVariables != null))
      {
        _readVariables.Add(var);
        return;
      }
      base.AddMember(add);
    }

    protected override void WriteProperty(string name, Type type, object val, XmlWriter writer)
    {
      // ExportArrayType is a DataType object and is written and read through helper methods
      // instead of the generic property path.
      if (name == "ExportArrayType")
        TrackEditorHelper.WriteDataTypeXml(name, this.ExportArrayType, writer);
      else
        base.WriteProperty(name, type, val, writer);
    }

    protected override void ReadXmlProperty(XmlReader reader, PropertyInfo pInfo, string name)
    {
      if (name == "ExportArrayType")
        this.ExportArrayType = TrackEditorHelper.ReadDataTypeXml(name, reader);
      else
        base.ReadXmlProperty(reader, pInfo, name);
    }

    /// <summary>
    /// Track variables come first in the sub-member list, ahead of the base class's additional
    /// members.
    /// </summary>
    protected override IEnumerable<MeasurementMemberBase> GetAdditionalSubMember()
    {
      List<MeasurementMemberBase> ret = new List<MeasurementMemberBase>(base.GetAdditionalSubMember());
      ret.InsertRange(0, this.TrackVariables);
      return ret;
    }
    #endregion

    #region public

    /// <summary>
    /// A sample goes to every graph whose non-empty name ends the variable name, so one sample can
    /// reach several graphs.
    /// </summary>
    public override void CacheGraphValue(string variable, long time, object value)
    {
      foreach (var graph in Graphs)
      {
        if (!string.IsNullOrEmpty(graph.Name))
        {
          if (SimilarEndsWith(variable, graph.Name))
            graph.CacheSample(time, value);
        }
      }
    }

    public override void Flush()
    {
      base.Flush();
    }

    public override void Clear()
    {
      base.Clear();
    }

    /// <summary>
    /// Empty variable colours are filled before the base class assigns its own.
    /// </summary>
    public override void SetGraphColors(TwinCAT.Measurement.Scope.API.Model.ColorList colors)
    {
      foreach (Variable trackvar in this.TrackVariables)
        SetGraphColors(trackvar, colors);
      base.SetGraphColors(colors);
    }

    /// <summary>
    /// Passes the track's chart visibility on to each track variable that supports it.
    /// </summary>
    protected internal override void OnChartVisibleChanged()
    {
      base.OnChartVisibleChanged();
      foreach (var var in TrackVariables.OfType<IChartVisibility>())
        var.ChartVisible = ChartVisible;
    }

    /// <summary>
    /// Symbols are grouped by target definition, and each group needs a data source found through
    /// RaiseFindSource. Groups without a source are skipped, and the others each become one
    /// DataElement inserted at the same index, using the cycle time of the group's first symbol.
    /// </summary>
    public override void InsertDataElement(SymbolInfoCollection symbols, bool merge, int index)
    {
      var grouped = symbols.GroupBy(x => x.TargetDefinition);

      foreach (var inputsource in grouped)
      {
        FindSourceEventArgs args = new FindSourceEventArgs(inputsource.Key);
        RaiseFindSource(args);
        if (args.SourceFound)
        {
          DataElement elem = new DataElement(TrackEditorHelper.ParseVariables(new SymbolInfoCollection(inputsource.ToList()), true),
            args.Source, args.StartTime, args.EndTime, inputsource.First().CycleTime);
          InsertDataElement(elem, index);
        }
      }
    }

    /// <summary>
    /// Counts must match, and each track variable needs at least one similar variable in the input.
    /// One input variable may satisfy several track variables, so a count match alone does not
    /// prove a one-to-one mapping.
    /// </summary>
    public override bool Compatible(IEnumerable<Variable> variables)
    {
      if (variables.Count() == TrackVariables.Count)
      {
        foreach (Variable trackVariable in TrackVariables)
        {
          // all variables in trackvariable have to have a compatible variable in the datasets
          if (!variables.Any(x => trackVariable.SimilarContains(x)))
            return false;
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Track-to-track compatibility is always false for a multi track.
    /// </summary>
    public override bool Compatible(BaseTrack track)
    {
      return false;
    }

    /// <summary>
    /// Nested containers register their structures first. In Struct mode the track reuses the key
    /// of the first existing compatible structure; otherwise it takes StructName, or Name as a
    /// fallback, makes it unique against the existing keys and registers its own variables under
    /// it.
    /// </summary>
    public override void DistinctStructNames(ref Dictionary<string, IEnumerable<Variable>> structures)
    {
      base.DistinctStructNames(ref structures);
      foreach (var subVar in TrackVariables.OfType<ContainerVariable>())
        subVar.DistinctStructNames(ref structures);
      if (ExportAs == MultiExport.Struct)
      {
        foreach (var keyvalue in structures)
        {
          if (Compatible(keyvalue.Value))
          {
            StructName = keyvalue.Key;
            return;
          }
        }
        if (StructName == null)
          StructName = Name;
        string checkName = StructName;
        TrackEditorHelper.CheckNameValidity(structures.Keys, ref checkName);
        if (checkName != StructName)
          StructName = checkName;
        structures.Add(StructName, TrackVariables);

      }
    }

    public override IEnumerable<Variable> ConvertToVariables()
    {
      if (this.ExportAs == MultiExport.Parentless)
      {
        return TrackVariables;
      }
      else if (this.ExportAs == MultiExport.Array)
      {
        // Array mode builds a container typed with ExportArrayType and passes true as the array
        // flag; the struct branch below passes the struct type and false.
        ContainerVariable cont = new ContainerVariable(this.Name, this.ExportArrayType, this.StructName, true);
        foreach (var subvar in this.TrackVariables)
          cont.AddVariable(subvar);
        return new List<Variable>() { cont };
      }
      else
      {
        ContainerVariable cont = new ContainerVariable(this.Name, TypeManager.Instance.GetStructType(), this.StructName, false);
        foreach (var subvar in this.TrackVariables)
          cont.AddVariable(subvar);
        return new List<Variable>() { cont };
      }
    }

    /// <summary>
    /// A multi track is never accepted as an array element.
    /// </summary>
    public override bool CanBeInArrayOf(BaseTrack compare, bool isStructMember)
    {
      return false;
    }

    /// <summary>
    /// Parent type and length are ignored, because the track variables keep their own types and
    /// lengths.
    /// </summary>
    protected internal override void DataTypeFromParent(DataType type)
    {
    }

    protected internal override void LengthFromParent(uint length)
    {
    }

    /// <summary>
    /// The checks are tried in order and only the first failure is appended, each on a new line and
    /// naming the track as parent.Name; missing data hides the later checks.
    /// </summary>
    protected internal override bool CheckExportPossible(ref string errorMessage, string parentName)
    {
      var ret = base.CheckExportPossible(ref errorMessage, parentName);
      if (DataElements.Count == 0)
      {
        errorMessage += string.Format("\r\nMulti track {0} does not contain any data", parentName + "." + this.Name);
        ret = false;
      }
      else if (this.ExportAs == MultiExport.Array && this.ExportArrayType == null)
      {
        errorMessage += string.Format("\r\nMulti track {0} should be exported as array but the array base data type is not set", parentName + "." + this.Name);
        ret = false;
      }
      else if (TrackVariables.Count == 0)
      {
        errorMessage += string.Format("\r\nMulti track {0} does not contain any variables", parentName + "." + this.Name);
        ret = false;
      }
      return ret;
    }

    /// <summary>
    /// After the base refresh, the graphs of every track variable, nested ones included, are
    /// registered again.
    /// </summary>
    protected internal override void UpdateGraphs()
    {
      base.UpdateGraphs();
      foreach (var var in this.TrackVariables)
        AddGraphsOfVariable(var);
    }

    /// <summary>
    /// The copy gets a new list filled with fresh clones of the original's variables. ExportAs is
    /// set after the variables, so its change handler can read the first variable, and
    /// ExportArrayType then replaces that seeded type with the original's value.
    /// </summary>
    protected override void _SetCopy(MeasurementMemberBase org)
    {
      base._SetCopy(org);
      MultiTrack multi = org as MultiTrack;
      if (multi != null)
      {
        CanBeArray = multi.CanBeArray;
        StructName = multi.StructName;
        _trackVariables = new List<Variable>();
        SetTrackVariables(multi.TrackVariables);
        ExportAs = multi.ExportAs;
        ExportArrayType = multi.ExportArrayType;
      }
    }
    #endregion  
  }
}
