/*
 * Bundles a DiscreteSystem and an Integrator, each with its own input, state and output sizes, so
 * that both are started and advanced with one call. They share no vectors here; any coupling
 * between them goes through their delegates or their Inputs vectors.
 */
namespace Privalix.TcDriveCommon.LinAlg
{
    public class DiscrAndIntSystem
    {
        public DiscreteSystem discrete;
        public Integrator integrator;

        public DiscrAndIntSystem(int nrOfIntegratorInput, int nrOfIntegratorStates, int nrOfIntegratorOutputs, int nrOfDiscreteInput, int nrOfDiscreteStates, int nrOfDiscreteOutputs)
        {
            this.discrete = new DiscreteSystem(nrOfDiscreteInput, nrOfDiscreteStates, nrOfDiscreteOutputs);
            this.integrator = new Integrator(nrOfIntegratorInput, nrOfIntegratorStates, nrOfIntegratorOutputs);
        }

        public void initialize(double startTime)
        {
            this.discrete.initialize(startTime);
            this.integrator.initialize(startTime);
        }

        public void calcStep(double time)
        {
            // The discrete step runs before the integration step for the same time value.
            this.discrete.calcStep(time);
            this.integrator.integrate(time);
        }
    }
}
