using System;
using System.Collections.Generic;
using System.Globalization;
using Privalix.TcDriveCommon.Systems;

namespace Examples.DriveManager
{
    /// <summary>
    /// Simulates a speed set point step (source block) feeding a first-order lag (drive block)
    /// with the solver over a time range and prints the drive output.
    /// </summary>
    public class SimulateVerb : IVerb
    {
        public string Name => "simulate";
        public string Usage => "<stop s> <step s> <set point> <time constant s>  (e.g. 0.5 0.01 100 0.1)";

        public int Run(string[] args)
        {
            // All four values use a '.' decimal point. Fewer than four arguments throws.
            var p = Array.ConvertAll(args, a => double.Parse(a, CultureInfo.InvariantCulture));
            var solver = Simulate(p[0], p[1], p[2], p[3], out var lag);
            var result = solver.GetStorageVector(lag);
            // Prints about ten lines. With 50 samples, every 5th is printed; with fewer than 10,
            // every sample.
            int every = Math.Max(1, result.Time.Size / 10);
            for (int i = 0; i < result.Time.Size; i += every)
                Console.WriteLine("t = {0} s: {1}", UnitsVerb.Fmt(result.Time[i]), UnitsVerb.Fmt(result.Data[0, i]));
            // The last sample is printed separately because the stride may skip it.
            Console.WriteLine("end t = {0} s: {1}", UnitsVerb.Fmt(solver.SimulationTime), UnitsVerb.Fmt(result.Data[0, result.Time.Size - 1]));
            return 0;
        }

        public static Solver Simulate(double stop, double step, double setPoint, double timeConstant, out SystemBlock lag)
        {
            var source = new Step();
            source.SetParameter("Height", setPoint);
            lag = new Lag();
            lag.SetParameter("T", timeConstant);
            var solver = new Solver(0, stop, step);
            solver.Systems.Add(lag);
            solver.Systems.Add(source);
            solver.ConnectionsDef.AddConnection(source, lag);
            // Stores output port 0 of the lag block; GetStorageVector(lag) reads this back.
            solver.Storage.Add(Tuple.Create(lag, 0u));
            solver.CalcAllSteps();
            return solver;
        }

        /// <summary>
        /// One port definition is shared by the Step output and both Lag ports.
        /// </summary>
        private static readonly PortDefinition Speed = new PortDefinition(1, "n", "speed", new List<string> { "n" }, new List<UnitType> { UnitType.ROT_VELOCITY });

        /// <summary>A step from 0 to Height at time 0.</summary>
        public class Step : SystemBlock
        {
            public Step() : base(new ParameterDefinition[] { new DoubleParameterDefinition("Height", "Height", UnitType.ROT_VELOCITY) }) { }
            public override PortDefinition[] InPorts => new PortDefinition[0];
            public override PortDefinition[] OutPorts => new[] { Speed };
            protected override string BaseTagName => "Step";
            protected override void checkParameter(uint idx) { }
            /// <summary>
            /// The solver starts at time 0, so the output is Height from the first step on.
            /// </summary>
            protected override void Calc() { SetOutPort(Time >= 0 ? GetParameter("Height") : 0); }
            protected override void InitializeCalculation() { }
            protected override void FinalizeCalc() { }
        }

        /// <summary>First-order lag y' = (u - y) / T, integrated with the solver step.</summary>
        public class Lag : SystemBlock
        {
            private double y;
            public Lag() : base(new ParameterDefinition[] { new DoubleParameterDefinition("T", "Time constant", UnitType.TIME) }) { }
            public override PortDefinition[] InPorts => new[] { Speed };
            public override PortDefinition[] OutPorts => new[] { Speed };
            protected override string BaseTagName => "Lag";
            protected override void checkParameter(uint idx) { }
            protected override void Calc()
            {
                // At the start time y keeps its initial 0; integration begins with the next step.
                // This is an explicit Euler step. With step 0.01, T 0.1 and input 100, y goes 10,
                // 19, 27.1. A step above 2T makes y oscillate with growing size.
                if (Time > StartTime)
                    y += StepSize * (GetInPort()[0] - y) / GetParameter("T");
                SetOutPort(y);
            }
            /// <summary>
            /// Resets y so that every calculation starts from 0.
            /// </summary>
            protected override void InitializeCalculation() { y = 0; }
            protected override void FinalizeCalc() { }
        }
    }
}
