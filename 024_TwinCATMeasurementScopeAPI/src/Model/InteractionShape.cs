namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.ObjectModel;
    using TwinCAT.Scope2.Communications;

    /// <summary>
    /// A shape that marks one point of a sequence for an interaction (modify, cut, extend, ...) of a
    /// Data Scout chart: its centre is the point and its interaction tells the chart what it does.
    /// </summary>
    public class InteractionShape : ScopeShape
    {
        private InteractionTypes interaction;

        public InteractionShape()
        {
            Center = new ShapeCenter();
            Center.Changed += (s, e) => RaisePropertyChanged(nameof(Center));
        }

        public InteractionShape(InteractionShape org)
            : base(org)
        {
            Center = new ShapeCenter { X = org.Center.X, Y = org.Center.Y };
            Center.Changed += (s, e) => RaisePropertyChanged(nameof(Center));
            interaction = org.interaction;
        }

        /// <summary>The point marked.</summary>
        public ShapeCenter Center { get; }

        public InteractionTypes Interaction
        {
            get { return interaction; }
            set
            {
                if (interaction != value)
                {
                    interaction = value;
                    InteractionChanged?.Invoke(this, EventArgs.Empty);
                    RaisePropertyChanged(nameof(Interaction));
                }
            }
        }

        public event EventHandler InteractionChanged;

        public override ReadOnlyCollection<double[]> ShapePoints =>
            new ReadOnlyCollection<double[]>(new[] { new[] { Center.X, Center.Y } });

        /// <summary>The centre of an interaction shape.</summary>
        public class ShapeCenter
        {
            private double x;
            private double y;

            public double X
            {
                get { return x; }
                set { x = value; Changed?.Invoke(this, EventArgs.Empty); }
            }

            public double Y
            {
                get { return y; }
                set { y = value; Changed?.Invoke(this, EventArgs.Empty); }
            }

            public event EventHandler Changed;
        }
    }
}
