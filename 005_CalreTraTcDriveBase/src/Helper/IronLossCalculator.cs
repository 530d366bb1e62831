using Privalix.TcDriveCommon.LinAlg;
using CalreTra.TcDriveBase.Models;
using System;

namespace CalreTra.TcDriveBase.Helper
{
    /// <summary>
    /// Looks up iron power loss over current and velocity and subtracts it from the generated power
    /// to correct torque.
    /// </summary>
    public class IronLossCalculator : CharacteristicPlane
    {
        /// <summary>
        /// Switch for the motor overload only; the overload that takes current directly always
        /// applies the correction.
        /// </summary>
        static private bool UseIronLoss = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="IronLossCalculator"/> class.
        /// </summary>
        /// <param name="current">The current.</param>
        /// <param name="velocity">The velocity.</param>
        /// <param name="powerLoss">The power loss.</param>
        public IronLossCalculator(Vector current,
                                            Vector velocity,
                                            Matrix powerLoss) : base(current, velocity, powerLoss)
        {
        }

        /// <summary>
        /// Create an iron loss calculator from given values
        /// </summary>
        /// <param name="cur">The current.</param>
        /// <param name="vel">The rows of the velocity Matrix.</param>
        /// <param name="loss">The rows of the power loss matrix.</param>
        /// <param name="curScale">The current scale.</param>
        /// <param name="velScale">The velocity scale.</param>
        /// <param name="lossScale">The loss scale.</param>
        /// <returns></returns>
        public static IronLossCalculator CreateIronLossCalculator(double[] cur, 
            double[] vel, double[] loss, 
            double curScale = 1.0, double velScale = 1.0, double lossScale = 1.0)
        {
            var values = PrepareValues(cur, vel, loss, curScale, velScale, lossScale);

            return new IronLossCalculator(values.Item1, values.Item2, values.Item3);
        }

        /// <summary>
        /// Applies the iron loss to torque.
        /// </summary>
        /// <param name="mot">The mot.</param>
        /// <param name="velocity">The velocity.</param>
        /// <param name="torque">The torque.</param>
        /// <returns></returns>
        public double ApplyIronLoss(SynchronAcMotorModel mot, double velocity, double torque)
        {
            if (UseIronLoss)
                return ApplyIronLoss( velocity, torque, mot.TorqueCurrentCurve.EvaluateInverse(torque));
            else
                return torque;
        }

        public double ApplyIronLoss(double velocity, double genForce, double current)
        {
            // calculate ironloss correction and take velocity into account
            double ironLossPowerCorrectionFactor = Evaluate(current, velocity);
            // Lowest velocity support point of the loss table.
            double firstVelocitySupport = yVec[0];

            // Below the first support point the loss fades out linearly and reaches zero at 80% of
            // it. Example: first support 100 and velocity 90 gives a factor of (90-80)/(100*0.2) =
            // 0.5.
            if (velocity < firstVelocitySupport)
            {
                double threshold = 0.8;
                double loThreshold = threshold * firstVelocitySupport;
                if (velocity > loThreshold)
                {
                    // linear descent 
                    ironLossPowerCorrectionFactor *= (velocity - loThreshold) / (firstVelocitySupport * (1.0 - threshold));
                }
                else
                    ironLossPowerCorrectionFactor = 0.0;
            }

            // determine power 
            double genPower = velocity * genForce;
            // The correction is a power, so it is subtracted from velocity times torque before
            // converting back.
            double genPowerIn = genPower - ironLossPowerCorrectionFactor;

            // convert back power to torque
            double genForceIn = genForce;
            // Near standstill the torque is returned uncorrected to avoid dividing by almost zero.
            if (Math.Abs(velocity) > 1e-5)
                genForceIn = genPowerIn / velocity;

            return genForceIn;
        }

        /// <summary>
        /// Applies the iron loss to torque values.
        /// </summary>
        /// <param name="mot">The mot.</param>
        /// <param name="velocity">The velocity values.</param>
        /// <param name="torque">The torque values.</param>
        /// <returns></returns>
        public Tuple<Vector, Vector> ApplyIronLoss(SynchronAcMotorModel mot, Vector velocity, Vector torque)
        {
            // Torque must be at least as long as velocity, because every velocity index is used to
            // read torque.
            Vector retTorque = new Vector(torque.Length, 0.0);
            for (int i = 0; i < velocity.Length; i++)
            {
                retTorque[i] = ApplyIronLoss(mot, velocity[i], torque[i]);
            }

            return new Tuple<Vector, Vector>(velocity, retTorque);
        }
    }
}
