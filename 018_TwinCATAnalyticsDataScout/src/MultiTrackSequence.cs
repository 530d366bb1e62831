/*
 * A sequence tied to a multi track follows one reference variable of that track. Setting the
 * reference renames the sequence and sets its data type from the variable through the same
 * undoable validate, notify, assign and record pattern as the track properties. For each data
 * element, GetElementVariable looks for a variable similar to the reference and falls back to the
 * base lookup.
 */
using System;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.Analytics.DataScout
{
  public class MultiTrackSequence : TrackSequence
  {
    /// <summary>
    /// Also copied from the original in _SetCopy.
    /// </summary>
    Variable _referenceVariable;

    public MultiTrackSequence(MultiTrack track, Variable variable) : base(track)
    {
      ReferenceVariable = variable;
    }

    #region properties
    public Variable ReferenceVariable
    {
      get { return _referenceVariable; }
      set
      {
        if (_referenceVariable != value)
        {
          MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.ReferenceVariable <{1}->{2}>", this.Title, value, _referenceVariable), Namespace);
          if (OnReferenceVariableValidating(value))
          {
            cmd.PreValue = _referenceVariable;
            cmd.SetValue = value;
            cmd.UndoAction = delegate (object preVal)
            {
              OnBeforeReferenceVariableChanged();
              _referenceVariable = (Variable)preVal;
              OnReferenceVariableChanged();
            };
            cmd.RedoAction = delegate (object setVal)
            {
              OnBeforeReferenceVariableChanged();
              _referenceVariable = (Variable)setVal;
              OnReferenceVariableChanged();
            };
            if (_referenceVariable != null)
              OnBeforeReferenceVariableChanged();
            _referenceVariable = value;
            OnReferenceVariableChanged();
            UndoRedoManager.Instance.Append(cmd);
          }
        }
      }
    }
    protected internal virtual bool OnReferenceVariableValidating(Variable value)
    {
      ValidatingEventArgs e = new ValidatingEventArgs(value);
      this.ReferenceVariableValidating?.Invoke(this, e);
      return !e.Cancel;
    }
    public event EventHandler<ValidatingEventArgs> ReferenceVariableValidating;

    protected internal virtual void OnBeforeReferenceVariableChanged()
    {
      RaisePropertyChanging("ReferenceVariable");
    }
    public event EventHandler ReferenceVariableChanged;

    protected internal virtual void OnReferenceVariableChanged()
    {
      // A null reference leaves Name and DataType unchanged; a reference without a DataType gives
      // REAL64.
      if (ReferenceVariable != null)
      {
        this.Name = ReferenceVariable.Name;
        DataType = ReferenceVariable.DataType?.ScopeType ?? Scope2DataType.REAL64;
      }
      this.ReferenceVariableChanged?.Invoke(this, EventArgs.Empty);
      RaisePropertyChanged("ReferenceVariable", true);
    }
    #endregion

    /// <summary>
    /// Returns the first match found while scanning the element's variables in order; with no
    /// reference or no match, the base lookup decides.
    /// </summary>
    protected override Variable GetElementVariable(DataElement element)
    {
      if (ReferenceVariable != null)
      {
        foreach (var var in element.Variables)
        {
          Variable ret = var.FindSimilar(ReferenceVariable);
          if (ret != null)
            return ret;
        }
      }
      return base.GetElementVariable(element);
    }

    protected override void _SetCopy(MeasurementMemberBase org)
    {
      base._SetCopy(org);
      MultiTrackSequence multi = org as MultiTrackSequence;
      if (multi != null)
      {
        ReferenceVariable = multi.ReferenceVariable;
      }
    }
  }
}
