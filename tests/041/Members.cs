using System;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;

namespace Tests.MeasurementFramework
{
    // Members written the way the scope, analytics and filter-designer members are written.
    public class TestProject : MeasurementProjectBase
    {
        public TestProject() : base(new Version(1, 0, 0, 0), true)
        {
            Suffix = ".tctest";
            Name = CheckName(this, "Test Project");
        }

        public TestProject(Version version) : base(version, true)
        {
        }

        public void SetState(int state) => SetProjectState(state);
    }

    public class TestGroup : MeasurementMemberContainerBase
    {
        public TestGroup() { }

        public TestGroup(TestGroup org) : base(org) { }

        /// <summary>
        /// Visible(false) keeps Scratch out of the property view, and the save test expects it to
        /// be absent from the saved file as well.
        /// </summary>
        [Visible(false)]
        public string Scratch { get; set; }

        public Guid Partner { get; set; }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is TestGroup g)
                Partner = g.Partner;
        }
    }

    public class TestSignal : MeasurementMemberBase
    {
        private double gain = 1.0;

        public TestSignal() { }

        public TestSignal(TestSignal org) : base(org) { }

        public double Gain
        {
            get { return gain; }
            set
            {
                // An unchanged value returns before any command is built, so it records no undo
                // step and raises no notification.
                if (gain == value)
                    return;
                // The text names the new value before the old one, so going from 1 to 3 gives
                // "...Gain <3->1>".
                var command = new MeasurementCommand(string.Format("{0}.Gain <{1}->{2}>", Title, value, gain), Namespace);
                // If validation refuses the value, gain is left untouched and nothing is appended.
                if (!RaiseValidationEvent(GainValidating, value))
                    return;
                command.PreValue = gain;
                command.SetValue = value;
                // Undo and redo write the field directly, so replaying them neither validates
                // again nor appends another command.
                command.UndoAction = v => { gain = (double)v; RaisePropertyChanged("Gain", true); };
                command.RedoAction = v => { gain = (double)v; RaisePropertyChanged("Gain", true); };
                gain = value;
                RaisePropertyChanged("Gain", true);
                UndoRedoManager.Instance.Append(command);
            }
        }

        public event EventHandler<ValidatingEventArgs> GainValidating;

        [MeasurementSerializable]
        public string Unit { get; private set; } = "V";

        /// <summary>
        /// Not saved, so a loaded signal starts with 0.
        /// </summary>
        [XmlIgnore]
        public int Runtime { get; set; }

        public void SetUnit(string unit) => Unit = unit;

        [System.ComponentModel.Browsable(false), Visible(true)]
        public string Source { get; set; }

        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            // Visible(true) wins over this call: Source stays in the view while Comment is hidden.
            SetBrowsable(false, nameof(Comment), nameof(Source));
            // This is re-evaluated only when RuntimeChanged is called after Runtime changes.
            SetReadOnly(Runtime > 0, nameof(Gain));
            SetDisplayName("Amplification", nameof(Gain));
        }

        public void RuntimeChanged() => OnPropertyAttributesChanged();

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is TestSignal s)
            {
                // Copying the field past the setter records no undo step; Runtime is not copied.
                gain = s.gain;
                Unit = s.Unit;
            }
        }
    }
}
