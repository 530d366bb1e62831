/*
 * Continuous block advanced by forward Euler steps: integrate adds derivativeFcn(u, x, time),
 * times the time elapsed since the previous step, to the state, then computes outputs from the new
 * state with outputFcn. Inputs and InitialStates hand out the live vectors for callers to fill.
 * initialize sets the start time and loads the initial states before the first integrate.
 */
using System;

namespace Privalix.TcDriveCommon.LinAlg
{
    public class Integrator
    {
        public delegate Vector CalcFcn(Vector input, Vector state, double time);

        private readonly Vector u;
        private Vector y;
        private Vector x;
        private readonly Vector x0;
        private double t;

        public CalcFcn derivativeFcn;
        public CalcFcn outputFcn;

        public Integrator(int nrOfInputs, int nrOfStates, int nrOfOutputs)
        {
            this.u = new Vector(nrOfInputs, 0.0);
            this.y = new Vector(nrOfOutputs, 0.0);
            this.x = new Vector(nrOfStates, 0.0);
            this.x0 = new Vector(nrOfStates, 0.0);
        }

        public Vector Inputs { get { return u; } }
        public Vector Outputs { get { return new Vector(y); } }
        public Vector States { get { return new Vector(x); } }
        public Vector InitialStates { get { return x0; } }


        public void initialize(double startTime = 0)
        {
            this.t = startTime;
            this.x.set(this.x0);
        }

        public void integrate(double time)
        {
            if (this.derivativeFcn == null) {
                throw new Exceptions.NullReferenceException("There is no derivative function defined in the integrator.");
            }
            Vector dx = this.derivativeFcn(this.u, this.x, time);
            // The step width is time minus the last step time; e.g. t=0.0 and time=0.1 with dx=[2]
            // adds 0.2. The derivative is evaluated with the old state at the new time.
            this.x.add(dx.mult(time - this.t));

            if (this.outputFcn == null) {
                throw new Exceptions.NullReferenceException("There is no output function defined in the integrator.");
            }
            this.y = this.outputFcn(this.u, this.x, time);
            // Storing time here makes the next call use only the interval since this one; a
            // repeated time gives a zero step.
            this.t = time;
        }
    }
}
