/*
 * Discrete state-space block driven by two caller-supplied delegates: calcStep replaces the state
 * with discreteStateFcn(u, x, time) and then sets the outputs from outputFcn applied to the new
 * state. Callers write inputs into the vector returned by Inputs and initial states into
 * InitialStates, then call initialize before stepping.
 */
using System;

namespace Privalix.TcDriveCommon.LinAlg
{
    public class DiscreteSystem
    {
        public delegate Vector CalcFcn(Vector input, Vector state, double time);

        private readonly Vector u;
        private Vector y;
        private Vector x;
        private readonly Vector x0;
        private double t;

        public CalcFcn discreteStateFcn;
        public CalcFcn outputFcn;


        public DiscreteSystem(int nrOfInputs, int nrOfStates, int nrOfOutputs)
        {
            this.u = new Vector(nrOfInputs, 0.0);
            this.y = new Vector(nrOfOutputs, 0.0);
            this.x = new Vector(nrOfStates, 0.0);
            this.x0 = new Vector(nrOfStates, 0.0);
        }

        /// <summary>
        /// Returns the live input vector so callers can fill it in place; Outputs and States return
        /// new Vector objects instead.
        /// </summary>
        public Vector Inputs { get { return u; } }
        public Vector Outputs { get { return new Vector(y); } }
        public Vector States { get { return new Vector(x); } }
        public Vector InitialStates { get { return x0; } }

        public void initialize(double startTime = 0)
        {
            this.t = startTime;
            // Writes x0 into the existing state vector, so values placed in InitialStates before
            // this call take effect.
            this.x.set(this.x0);
        }


        public void calcStep(double time)
        {
            if (this.discreteStateFcn == null) {
                throw new Exceptions.NullReferenceException("There is no discrete function defined in the discrete system.");
            }
            this.x.set(this.discreteStateFcn(this.u, this.x, time));

            if (this.outputFcn == null) {
                throw new Exceptions.NullReferenceException("There is no output function defined in the discrete system.");
            }
            // The output vector is replaced by whatever the delegate returns, so its size follows
            // the delegate, not nrOfOutputs.
            this.y = this.outputFcn(this.u, this.x, time);
            this.t = time;
        }
    }
}
