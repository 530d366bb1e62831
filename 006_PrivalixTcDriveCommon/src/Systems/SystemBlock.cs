using Privalix.TcDriveCommon.Exceptions;
using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.Systems
{
    /// <summary>
    /// This class implements the common elements of any block. 
    /// </summary>
    public abstract class SystemBlock : ParameterBlock
    {
        #region public stuff
        #region calculation
        /// <summary>
        /// This method can be used to calculate a <see cref="SystemBlock"/> independent of a solver.
        /// </summary>
        /// <param name="time">The time at which the calculation shall be executed</param>
        /// <param name="input"> Vector containing the input signals of the <see cref="SystemBlock"/></param>
        /// <returns></returns>
        public double[] Calc(double time, double[] input = null)
        {
            // A null input is treated as all zeros, so the block can be calculated without any
            // connected signals.
            if (input == null)
                input = new double[NrOfInSignals];
            // Shorter inputs are padded with zeros up to the inport width; longer inputs are not
            // rejected, only the first NrOfInSignals values are copied into the state.
            if (input.Length < NrOfInSignals)
            {
                double[] newInput = new double[NrOfInSignals];
                Array.Copy(input, newInput, input.Length);
                input = newInput;
            }

            this.time = time;
            // Clearing the solver makes the time, step and offset properties fall back to the
            // values set by the public InitializeCalculation and by the port sizes computed in the
            // constructor.
            Solver = null;
            // A fresh state vector is built per call, laid out as all inport signals followed by
            // all outport signals, so outputs from earlier calls never leak into this one.
            state = new double[nrOfSignals];
            Array.Copy(input, 0, state, 0, nrOfInSignals);

            Calc();

            double[] output = new double[nrOfOutSignals];
            // Outputs start right after the inputs in the state; with 3 input and 2 output signals
            // this copies state[3] and state[4].
            Array.Copy(state, nrOfInSignals, output, 0, nrOfOutSignals);

            return output;
        }

        /// <summary>
        /// This method is used to perform all calculations necessary within each time step of the simulation.
        /// This method shouldn't be called externally. It is instead used by the <see cref="Solver"/> class
        /// </summary>
        /// <param name="time">Current simulation time</param>
        /// <param name="state">The states of all <see cref="SystemBlock"/>-objects in the model</param>
        /// <param name="solve">The <see cref="Solver"/> class performing the calculations</param>
        internal void Calc(double time, ref double[] state, Solver solve)
        {
            // The state array is shared by every block in the model, so the offsets read through
            // InPortsOffsets and OutPortsOffsets must point at this block's slice of it.
            this.state = state;
            this.time = time;
            Solver = solve;

            Calc();

            // The reference to the shared state is dropped after each step so the block does not
            // hold on to the solver's array between calls.
            this.state = null;
        }

        /// <summary>
        /// Initializes a block so it can be calculated independent from the simulation
        /// </summary>
        /// <param name="startTime">The start time of the simulation in seconds</param>
        /// <param name="endTime">The end time of the simulation in seconds></param>
        /// <param name="stepSize">Step size of the simulation in seconds.</param>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        /// Null properties is a struct of class containing all the settings for solver
        public void InitializeCalculation(double startTime, double endTime, double stepSize)
        {
            // Blocks with variable port lengths may have changed their port widths since
            // construction, so offsets and signal counts are rebuilt before the calculation
            // starts.
            if (VariableLengthPort)
                InitializePortSizes();
            nullProps.startTime = startTime;
            nullProps.endTime = endTime;
            nullProps.stepSize = stepSize;

            Solver = null;
            InitializeCalculation();
        }

        /// <summary>
        /// This method is used to initialize the <see cref="SystemBlock"/>. 
        /// This method shouldn't be called externally. It is instead used by the <see cref="Solver"/> class
        /// </summary>
        /// <param name="solve"></param>
        /// <param name="inportOffsets"></param>
        /// <param name="outportOffsets"></param>
        internal void InitializeCalculation(Solver solve, List<uint> inportOffsets, List<uint> outportOffsets)
        {
            // Properties are keyed by the solver's weak reference, so one block can take part in
            // several solvers, each with its own times and port offsets.
            WeakReference<Solver> masterRef = solve.WeakRef;
            // Re-initializing with the same solver replaces its earlier entry instead of making
            // Add throw on a duplicate key.
            if (solverProps.ContainsKey(masterRef))
                solverProps.Remove(masterRef);
            solverProps.Add(masterRef,
                new SolverProperties(solve.StartTime, solve.StopTime, solve.StepSize, inportOffsets, outportOffsets, InitializeSolverAddData()));
            // The solver must be set before the derived initialization runs, so that StartTime,
            // StepSize and the offsets it reads come from this solver's entry.
            Solver = solve;

            InitializeCalculation();
        }

        /// <summary>
        /// Call finalization without <see cref="GarbageCollectSolverProps"/>
        /// </summary>
        public void finalizeCalculation()
        {
            FinalizeCalc();
        }

        /// <summary>
        /// This method is used to clean up after the calculation <br/>
        /// This method shouldn't be called externally. It is instead used by the <see cref="Solver"/> class
        /// </summary>
        /// <param name="solve"></param>
        internal void FinalizeCalculation(Solver solve)
        {
            // Setting the solver first lets the derived FinalizeCalc see this solver's properties.
            Solver = solve;

            FinalizeCalc();

            // Entries are only removed for solvers that have already been collected; the entry for
            // the live solver passed in stays.
            GarbageCollectSolverProps();
        }

        /// <summary>
        /// This method is used to clean up after the calculation when <see cref="Calc(double, double[])"/> was called<br/>
        /// </summary>
        public void FinalizeCalculation()
        {
            Solver = null;
            FinalizeCalc();

            GarbageCollectSolverProps();
        }
        #endregion
        #region port helper
        /// <summary>
        /// Returns a <see cref="List{T}"/> containing all <see cref="SystemBlock"/>-objects connected to the specified outport
        /// </summary>
        /// <param name="portNr">the number of the port in question</param>
        /// <returns></returns>
        protected List<Tuple<SystemBlock, uint>> GetOutportConnectedSystems(uint portNr)
        {
            // Without a solver there are no connections, so an empty list is returned instead of
            // failing.
            if (Solver == null)
                return new List<Tuple<SystemBlock, uint>>();
            return Solver.ConnectionsDef.GetOutportConnectedSystems(this, portNr);
        }

        /// <summary>
        /// Returns a <see cref="Tuple{T1, T2}"/> containing the <see cref="SystemBlock"/>-object connected to the specified inport
        /// </summary>
        /// <param name="portNr">the number of the port in question</param>
        /// <returns></returns>
        protected Tuple<SystemBlock, uint> GetInportConnectedSystems(uint portNr)
        {
            // Without a solver there is no connected block, and null is returned.
            if (Solver == null)
                return null;
            return Solver.ConnectionsDef.GetInportConnectedSystem(this, portNr);
        }
        #endregion
        #region protected stuff
        protected double Time { get { return time; } }

        protected double StartTime
        {
            get
            {
                // A solver that has been set but already collected makes Solver return null, so
                // the values fall back to nullProps.
                if (Solver != null)
                    return solverProps[solverReference].startTime;
                return nullProps.startTime;
            }
        }

        protected double EndTime
        {
            get
            {
                if (Solver != null)
                    return solverProps[solverReference].endTime;
                return nullProps.endTime;
            }
        }

        protected double StepSize
        {
            get
            {
                if (Solver != null)
                    return solverProps[solverReference].stepSize;
                return nullProps.stepSize;
            }
        }

        internal List<uint> InPortsOffsets
        {
            get
            {
                if (Solver != null)
                    return solverProps[solverReference].inPortsOffsets;
                return nullProps.inPortsOffsets;
            }
        }

        internal List<uint> OutPortsOffsets
        {
            get
            {
                if (Solver != null)
                    return solverProps[solverReference].outPortsOffsets;
                return nullProps.outPortsOffsets;
            }
        }

        /// <summary>
        /// Only a weak reference is held, so a block never keeps a solver alive; the getter returns
        /// null once the solver has been collected.
        /// </summary>
        protected Solver Solver
        {
            get
            {
                if (solverReference == null)
                    return null;
                else
                    return solverReference.TryGetTarget(out Solver solver) ? solver : null;
            }
            private set
            {
                if (value == null)
                    solverReference = null;
                else
                    solverReference = value.WeakRef;
            }
        }

        protected object SolverAddData
        {
            get
            {
                // SolverAddData comes from InitializeSolverAddData, called once per solver entry
                // and once whenever the port sizes are rebuilt.
                if (Solver != null)
                    return solverProps[solverReference].data;
                else
                    return nullProps.data;
            }
        }
        #endregion

        #region abstract
        /// <summary>
        /// Perform the calculations
        /// </summary>
        protected abstract void Calc();

        /// <summary>
        /// Initialize data needed to perform the calculations
        /// </summary>
        protected abstract void InitializeCalculation();
        protected abstract void FinalizeCalc();
        #endregion
        #endregion

        #region private stuff
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "<Ausstehend>")]
        private struct SolverProperties
        {
            public double startTime;
            public double endTime;
            public double stepSize;
            public List<uint> inPortsOffsets;
            public List<uint> outPortsOffsets;
            public object data;

            public SolverProperties(double start, double end, double step, List<uint> inOffset, List<uint> outOffset, object data)
            {
                startTime = start;
                endTime = end;
                stepSize = step;
                inPortsOffsets = inOffset;
                outPortsOffsets = outOffset;
                this.data = data;
            }
        }

        /// <summary>
        /// Initialize additional data specific for each solver 
        /// Data should be stored as <see cref="object"/>
        /// </summary>
        /// <returns>Data or null</returns>
        protected virtual object InitializeSolverAddData()
        {
            return null;
        }

        /// <summary>
        /// Garbage collect old <see cref="SolverProperties"/>
        /// </summary>
        private void GarbageCollectSolverProps()
        {
            // Dead keys are gathered first, because removing entries from a dictionary while
            // enumerating it throws.
            List<WeakReference<Solver>> garbage = new List<WeakReference<Solver>>();
            foreach (KeyValuePair<WeakReference<Solver>, SolverProperties> pair in solverProps)
            {
                if (!pair.Key.TryGetTarget(out Solver solver))
                    garbage.Add(pair.Key);
            }

            foreach (WeakReference<Solver> sref in garbage)
                solverProps.Remove(sref);
        }

        internal int NrOfStoredSolverProperties { get { return solverProps.Count; } }



        private double[] state;
        private double time;

        private WeakReference<Solver> solverReference = null;
        private SolverProperties nullProps = new SolverProperties();
        private Dictionary<WeakReference<Solver>, SolverProperties> solverProps =
            new Dictionary<WeakReference<Solver>, SolverProperties>();

        internal Dictionary<string, int> inPortDict;
        internal Dictionary<string, int> outPortDict;

        /// <summary>
        /// Initializes the port offsets, the port name lookups and the signal counts
        /// </summary>
        private void InitializePortSizes()
        {
            // The standalone properties are reset here, so any times set earlier by the public
            // InitializeCalculation are cleared; that method sets them again only after calling
            // this.
            nullProps = new SolverProperties();
            nullProps.data = InitializeSolverAddData();
            nullProps.inPortsOffsets = new List<uint>();
            uint curIdx = 0;
            inPortDict = new Dictionary<string, int>();
            int i = 0;
            // Inport offsets are running sums of the port widths; widths 2 and 3 give offsets 0
            // and 2 and five input signals.
            foreach (PortDefinition port in InPorts)
            {
                nullProps.inPortsOffsets.Add(curIdx);
                curIdx += port.portWidth;
                // Two ports with the same short name make Add throw, so short names must be unique
                // per direction.
                inPortDict.Add(port.shortName, i); ++i;
            }
            nrOfInSignals = (int)curIdx;

            nullProps.outPortsOffsets = new List<uint>();
            outPortDict = new Dictionary<string, int>();
            i = 0;
            foreach (PortDefinition port in OutPorts)
            {
                // Outport offsets continue from the end of the inports, so with five input signals
                // the first outport starts at 5.
                nullProps.outPortsOffsets.Add(curIdx);
                curIdx += port.portWidth;
                outPortDict.Add(port.shortName, i); ++i;
            }
            nrOfOutSignals = (int)curIdx - nrOfInSignals;
            nrOfSignals = (int)curIdx;
        }

        public virtual bool VariableLengthPort { get { return false; } }

        public abstract PortDefinition[] InPorts { get; }
        public int NrOfInports { get { return InPorts.Length; } }

        public abstract PortDefinition[] OutPorts { get; }
        public int NrOfOutports { get { return OutPorts.Length; } }

        private int nrOfSignals;
        public int NrOfSignals { get { return nrOfSignals; } }

        private int nrOfInSignals;
        public int NrOfInSignals { get { return nrOfInSignals; } }

        private int nrOfOutSignals;
        public int NrOfOutSignals { get { return nrOfOutSignals; } }

        protected double[] GetInPort(int idx = 0)
        {
            // A copy of the port's signals is returned, so changing it does not change the state.
            double[] res = new double[InPorts[idx].portWidth];
            Array.Copy(state, InPortsOffsets[idx], res, 0, InPorts[idx].portWidth);
            return res;
        }
        protected double[] GetInPort(string portName)
        {
            return GetInPort(inPortDict[portName]);
        }

        protected void SetOutPort(double[] value, int idx = 0)
        {
            // Exactly portWidth values are copied, so the value array must hold at least that many
            // elements.
            Array.Copy(value, 0, state, OutPortsOffsets[idx], OutPorts[idx].portWidth);
        }

        protected void SetOutPort(double[] value, string portName)
        {
            SetOutPort(value, outPortDict[portName]);
        }

        protected void SetOutPort(double value, int idx = 0)
        {
            // A scalar is written to every signal of the port.
            for (int i = (int)OutPortsOffsets[idx]; i < OutPortsOffsets[idx] + OutPorts[idx].portWidth; ++i)
            {
                state[i] = value;
            }
        }

        protected void SetOutPort(double value, string portName)
        {
            SetOutPort(value, outPortDict[portName]);
        }
        #endregion

        #region port info externally
        /// <summary>
        /// Returns a <see cref="Tuple{SystemBlock, uint}"/> containing the <see cref="SystemBlock"/>-object connected to the inport 
        /// </summary>
        /// <param name="portNr">the number of the inport in question</param>
        /// <returns></returns>
        public Tuple<SystemBlock, uint> GetInportConnectedPort(uint portNr)
        {
            // Unlike the protected helpers, this has no check for a missing solver.
            return Solver.ConnectionsDef.GetInportConnectedSystem(this, portNr);
        }

        /// <summary>
        /// Returns a <see cref="List{Tuple{T1, T2}}"/> of <see cref="Tuple{SystemBlock, uint}"/> containing all <see cref="SystemBlock"/>-objects connected to the outport 
        /// </summary>
        /// <param name="portNr">the number of the inport in question</param>
        /// <returns></returns>
        public List<Tuple<SystemBlock, uint>> GetOutportConnectedPorts(uint portNr)
        {
            return Solver.ConnectionsDef.GetOutportConnectedSystems(this, portNr);
        }
        #endregion

        #region block type information
        /// <summary>
        /// Returns true if the block is a transmission block
        /// </summary>
        public bool IsTransmission
        {
            get;
            protected set;
        }

        /// <summary>
        /// Returns true if the block is a load case block
        /// </summary>
        public bool IsLoadcase
        {
            get;
            protected set;
        }

        /// <summary>
        /// Returns true if the block is a motor block
        /// </summary>
        public bool IsMotor
        {
            get;
            protected set;
        }

        /// <summary>
        /// Returns true if the block is a trajectory block
        /// </summary>
        public bool IsTrajectory
        {
            get;
            protected set;
        }

        /// <summary>
        /// Returns true if the block is a force genereator block
        /// </summary>
        public bool IsForceGen
        {
            get;
            protected set;
        }

        /// <summary>
        /// Returns true if the block is a DClinkNT block
        /// </summary>
        public bool IsDCLink
        {
            get;
            protected set;
        }
        #endregion



        #region constructors
        protected SystemBlock(ParameterDefinition[] ParameterDefinitions) : base(ParameterDefinitions)
        {
            solverProps = new Dictionary<WeakReference<Solver>, SolverProperties>();
            // Port sizes are computed during construction, so the InPorts and OutPorts overrides
            // must already work before the derived constructor has run.
            InitializePortSizes();
        }
        #endregion
    }
}
