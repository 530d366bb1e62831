/*
 * Runs a fixed-step time simulation over a set of connected blocks that share one numeric output
 * buffer. Initialize sorts the blocks by their connections, gives every outport and every
 * unconnected inport its own range in that buffer, and lets connected inports alias the range of
 * the outport that drives them. Each step then calls every block's Calc in sorted order at time
 * stepNr * h and copies selected outport elements into per-step history vectors. Changing start
 * time, stop time or step size returns the state to NEEDS_INITIALIZATION, so the next step or run
 * rebuilds everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.Exceptions;
using Privalix.TcDriveCommon.FcnParse;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.Systems
{
    public class Solver
    {
        /// <summary>
        /// Drives the step loop: calls are rejected or trigger initialization depending on this
        /// value.
        /// </summary>
        public enum StateEnum { NEEDS_INITIALIZATION, IS_CALCULATING, CALCULATION_ENDED }
        private StateEnum state;
        private double t;
        private int stepNr;
        private double startTime;
        private double stopTime;
        private double stepSize;
        private double[] output;
        /// <summary>
        /// Maps (block, port index) to the port's first element in output; built in InitializeData
        /// and null until then.
        /// </summary>
        private Dictionary<Tuple<SystemBlock, uint>, uint> inputPortMap;
        private Dictionary<Tuple<SystemBlock, uint>, uint> outputPortMap;
        private List<SystemBlock> systems;
        private Connections connections;
        /// <summary>
        /// Outports whose values should be recorded; being a set, adding the same port twice
        /// records it once.
        /// </summary>
        private HashSet<Tuple<SystemBlock, uint>> storage;
        /// <summary>
        /// Key is (block, port, element); the value pairs the element's offset in output with its
        /// per-step history.
        /// </summary>
        private Dictionary<Tuple<SystemBlock, uint, uint>, Tuple<int, Vector>> storageVector;
        private Vector timeVector;

        private readonly System.WeakReference<Solver> weakReference;

        public Solver(double StartTime = 0.0d, double StopTime = 1.0d, double StepSize = 0.001d)
        {
            this.StartTime = StartTime;
            this.StopTime = StopTime;
            this.StepSize = StepSize;
            connections = new Connections();
            systems = new List<SystemBlock>();
            // We initialize the datastructures with null, because these only get 
            // initialized after calling initialize(systems)
            output = null;
            inputPortMap = null;
            outputPortMap = null;
            output = null;

            storage = new HashSet<Tuple<SystemBlock, uint>>();
            storageVector = new Dictionary<Tuple<SystemBlock, uint, uint>, Tuple<int, Vector>>();


            state = StateEnum.NEEDS_INITIALIZATION;

            weakReference = new System.WeakReference<Solver>(this);
        }

        public Solver.StateEnum State
        {
            get { return state; }
        }

        public double StartTime
        {
            get { return startTime; }
            set
            {
                startTime = value;
                state = StateEnum.NEEDS_INITIALIZATION;
            }
        }

        public double StopTime
        {
            get { return stopTime; }
            set
            {
                stopTime = value;
                state = StateEnum.NEEDS_INITIALIZATION;
            }
        }
        /// <summary>
        /// Alias of stopTime used as the end condition.
        /// </summary>
        private double t1
        {
            get { return stopTime; }
        }

        public double StepSize
        {
            get { return stepSize; }
            set
            {
                stepSize = value;
                state = StateEnum.NEEDS_INITIALIZATION;
            }
        }

        /// <summary>
        /// Alias of the step size used for time arithmetic.
        /// </summary>
        public double h
        {
            get { return stepSize; }
        }

        public double SimulationTime
        {
            get { return t; }
        }

        private void InitializeTimeParameters()
        {
            // Equal start and stop times are accepted; a step size of exactly zero is rejected.
            if (StartTime > StopTime)
                throw new Exception("Start time cannot be greater than the stop time");
            if (StepSize <= 0)
                throw new Exception("Step size cannot be smaller than zero");
            t = StartTime;
            stepNr = 0;
        }

        /// <summary>
        /// Only ISourceBlock blocks contribute and values of zero or less are ignored, so with no
        /// sources the interval stays double.MaxValue and the duration 0.
        /// </summary>
        public void GetTimeProperties(out double smallestIntervall, out double maxDuration)
        {
            smallestIntervall = double.MaxValue;
            maxDuration = 0;
            foreach (SystemBlock block in Systems)
            {
                CheckSmallestInterval(block, ref smallestIntervall);
                CheckMaximalDuration(block, ref maxDuration);
            }
        }

        public double GetSmallestInterval()
        {
            double ret = double.MaxValue;
            foreach (SystemBlock block in systems)
            {
                CheckSmallestInterval(block, ref ret);
            }
            return ret;
        }

        public double GetMaximalDuration()
        {
            double ret = 0;
            foreach (SystemBlock block in systems)
            {
                CheckMaximalDuration(block, ref ret);
            }
            return ret;

        }

        private void CheckSmallestInterval(SystemBlock block, ref double ret)
        {
            ISourceBlock sourceBlock = block as ISourceBlock;
            if (sourceBlock != null)
            {
                double inter = sourceBlock.GetSmallestTimeInterval();
                if (inter > 0)
                    ret = Math.Min(ret, inter);
            }
        }
        private void CheckMaximalDuration(SystemBlock block, ref double ret)
        {
            ISourceBlock sourceBlock = block as ISourceBlock;
            if (sourceBlock != null)
            {
                double duration = sourceBlock.GetDuration();
                if (duration > 0)
                    ret = Math.Max(ret, duration);
            }
        }

        public double[] Output
        {
            get { return output; }
        }

        /// <summary>
        /// Requires Initialize to have built the maps; returns a copy, so changing the array does
        /// not touch the buffer.
        /// </summary>
        public double[] GetInPort(SystemBlock sys, int idx)
        {
            double[] ret = new double[sys.InPorts[idx].portWidth];
            Array.Copy(output, (int)inputPortMap[new Tuple<SystemBlock, uint>(sys, (uint)idx)], ret, 0, ret.Length);
            return ret;
        }

        public int GetInPortOffset(SystemBlock sys, int idx)
        {
            return (int)inputPortMap[new Tuple<SystemBlock, uint>(sys, (uint)idx)];
        }

        /// <summary>
        /// Writes the same scalar into every element of the port's range.
        /// </summary>
        public void SetInPort(SystemBlock sys, int idx, double val)
        {
            int offset = GetInPortOffset(sys, idx);
            for (int i = 0; i < sys.InPorts[idx].portWidth; i++)
            {
                output[offset + i] = val;
            }
        }

        public void SetInPort(SystemBlock sys, int idx, double[] val)
        {
            if (val.Length != sys.InPorts[idx].portWidth)
                throw new SizeException(string.Format("size is not right {0} != {1}", val.Length, sys.InPorts[idx].portWidth),
                    "TcDriveCommon", "C:\\agent\\_work\\1\\s\\TcDriveCommon\\TcDriveCommon\\Systems\\Solver.cs", "SetInPort", 353);
            int offset = GetInPortOffset(sys, idx);
            Array.Copy(val, 0, output, offset, sys.InPorts[idx].portWidth);
        }

        public double[] GetOutPort(SystemBlock sys, int idx)
        {
            double[] ret = new double[sys.OutPorts[idx].portWidth];
            Array.Copy(output, (int)outputPortMap[new Tuple<SystemBlock, uint>(sys, (uint)idx)], ret, 0, ret.Length);
            return ret;
        }

        public int GetOutPortOffset(SystemBlock sys, int idx)
        {
            return (int)outputPortMap[new Tuple<SystemBlock, uint>(sys, (uint)idx)];
        }

        public IList<SystemBlock> Systems { get { return systems; } }
        public Connections ConnectionsDef { get { return connections; } }

        /// <summary>
        /// Lays ports out in sort order. Example: block A with one outport of width 2, then block B
        /// whose inport 0 is driven by A and whose inport 1 (width 1) is free, plus one outport of
        /// width 1. A's outport gets 0..1; B's inport 0 aliases 0, inport 1 gets 2, B's outport
        /// gets 3, and output has length 4.
        /// </summary>
        private void InitializeData()
        {
            if (systems == null)
                return;
            List<uint> inputPorts = new List<uint>();
            List<uint> outputPorts = new List<uint>();

            inputPortMap = new Dictionary<Tuple<SystemBlock, uint>, uint>();
            outputPortMap = new Dictionary<Tuple<SystemBlock, uint>, uint>();

            uint count = 0;
            foreach (SystemBlock sys in systems)
            {
                PortDefinition[] inports = sys.InPorts;
                PortDefinition[] outports = sys.OutPorts;

                List<uint> inportMapping = new List<uint>();
                for (uint i = 0; i < inports.Length; i++)
                {
                    // The lookup below only works because the driving block was processed earlier
                    // and registered this inport; an unsorted order makes it throw
                    // KeyNotFoundException.
                    if (connections != null && connections.IsInportConnected(sys, i))
                    {
                        uint index = inputPortMap[new Tuple<SystemBlock, uint>(sys, i)];
                        inputPorts.Add(index);
                        inportMapping.Add(index);
                    }
                    else
                    {
                        inputPortMap.Add(new Tuple<SystemBlock, uint>(sys, i), count);

                        inputPorts.Add(count);
                        inportMapping.Add(count);

                        count += inports[i].portWidth;
                    }
                }

                List<uint> outportMapping = new List<uint>();
                for (uint i = 0; i < outports.Length; i++)
                {
                    outputPorts.Add(count);
                    outportMapping.Add(count);
                    outputPortMap.Add(new Tuple<SystemBlock, uint>(sys, i), count);
                    if (connections != null && connections.IsOutportConnected(sys, i))
                    {
                        foreach (Tuple<SystemBlock, uint> conn in connections.GetOutportConnectedSystems(sys, i))
                        {
                            // Registers the downstream inports in advance; an inport listed for
                            // two outports would make Add throw ArgumentException.
                            inputPortMap.Add(conn, count);
                        }
                    }
                    count += outports[i].portWidth;
                }
                // Each block receives its own inport and outport offsets so it can index output
                // directly.
                sys.InitializeCalculation(this, inportMapping, outportMapping);
            }
            output = new double[count];
        }

        /// <summary>
        /// Order matters: storage needs the outport offsets from InitializeData, and the first Calc
        /// and StoreState fill history index 0.
        /// </summary>
        public void Initialize()
        {
            InitializeTimeParameters();
            if (connections != null)
                systems = connections.TopologicalSort(Systems);
            InitializeData();
            InitializeStorage();

            // stepNr was just reset to 0, so the first evaluation runs at t = 0.
            t = stepNr * h;
            foreach (SystemBlock sys in systems)
            {
                sys.Calc(t, ref output, this);
            }
            StoreState();

            state = StateEnum.IS_CALCULATING;
        }

        public void CalcAllSteps()
        {
            if (state == StateEnum.NEEDS_INITIALIZATION || state == StateEnum.CALCULATION_ENDED)
            {
                // Starting from CALCULATION_ENDED reinitializes, so a second call reruns the whole
                // simulation.
                Initialize();
            }
            while (this.state == StateEnum.IS_CALCULATING)
            {
                CalcOneStep();
            }
        }

        public void CalcOneStep()
        {
            if (state == StateEnum.CALCULATION_ENDED)
                return;
            if (state == StateEnum.NEEDS_INITIALIZATION)
            {
                Initialize();
            }
            
            stepNr++;
            // Time is derived from the step count rather than summed, so rounding errors do not
            // accumulate.
            t = stepNr * h;
            // Steps beyond the history length are not calculated or stored. Example: stop 1 and h
            // 0.25 give 5 slots; steps 1..4 run at 0.25..1.0, step 4 stores into index 4 and,
            // since t >= 1, finalizes all blocks.
            if (stepNr < timeVector.Size) {
                foreach (SystemBlock sys in systems)
                {
                    sys.Calc(t, ref output, this);
                }
                StoreState();
            }
            if (t >= t1)
            {
                foreach (SystemBlock sys in systems)
                {
                    sys.FinalizeCalculation(this);
                }
                state = StateEnum.CALCULATION_ENDED;
            }
        }

        public System.Collections.Generic.ICollection<Tuple<SystemBlock, uint>> Storage
        {
            get { return storage; }
        }

        /// <summary>
        /// Before initialization this returns an empty single-row trajectory; elements not
        /// registered in Storage come back as zero vectors of full length.
        /// </summary>
        public TimeTrajectory GetStorageVector(SystemBlock sys, uint idx = 0)
        {
            int size = (int)sys.OutPorts[idx].portWidth;
            if (timeVector == null)
                return new TimeTrajectory(1, size);
            TimeTrajectory ret = new TimeTrajectory(TimeVector.Size, size);
            ret.Time = timeVector;
            for (int i = 0; i < size; i++)
            {
                Tuple<SystemBlock, uint, uint> key = new Tuple<SystemBlock, uint, uint>(sys, idx, (uint)i);
                if (storageVector.ContainsKey(key))
                {
                    ret.Data[i] = storageVector[key].Item2;
                }
                else
                    ret.Data[i] = new Vector(TimeVector.Size, 0);
            }
            return ret;
        }

        public Vector TimeVector
        {
            get { return timeVector; }
        }

        private void InitializeStorage()
        {
            // Rounds stop time divided by h to the nearest count and adds a slot for t = 0; stop 1
            // and h 0.001 give 1001 slots.
            int s = (int)(t1 / h + 0.5) + 1;

            storageVector.Clear();
            foreach (Tuple<SystemBlock, uint> tuple in storage)
            {
                // Null entries and ports of blocks not in the solver are skipped instead of
                // failing.
                if (tuple != null && systems.Contains(tuple.Item1))
                {
                    int offset = GetOutPortOffset(tuple.Item1, (int)tuple.Item2);
                    for (uint i = 0; i < tuple.Item1.OutPorts[(int)tuple.Item2].portWidth; i++)
                    {
                        storageVector.Add(new Tuple<SystemBlock, uint, uint>(tuple.Item1, tuple.Item2, i),
                            new Tuple<int, Vector>(offset + (int)i, new Vector(s, 0)));
                    }
                }
            }

            timeVector = new Vector(s, 0);
        }

        private void StoreState()
        {
            // Writes the slot for the current step; every recorded element uses the same index as
            // the time vector.
            timeVector[stepNr] = t;
            foreach (KeyValuePair<Tuple<SystemBlock, uint, uint>, Tuple<int, Vector>> record in storageVector)
            {
                record.Value.Item2[stepNr] = output[record.Value.Item1];
            }
        }

        internal System.WeakReference<Solver> WeakRef { get { return weakReference; } }
    }

}
