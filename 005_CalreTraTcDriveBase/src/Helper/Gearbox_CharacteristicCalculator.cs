using Privalix.TcDriveCommon.LinAlg;
using CalreTra.TcDriveBase.Models;
using System;

namespace CalreTra.TcDriveBase.Helper
{
    /// <summary>
    /// Builds the torque–speed limit curves of a gearbox from its data-sheet values.
    /// </summary>
    public class Gearbox_CharacteristicCalculator
    {
        public Gearbox_CharacteristicCalculator(Gearbox gb)
        {
            Gb = gb;
        }

        /// <summary>
        /// Gets or sets the gear box.
        /// </summary>
        /// <value>
        /// The gear box.
        /// </value>
        public Gearbox Gb { get; private set; } = null;

        /// <summary>
        /// Calculates the boundary curves. Takes MaxInputSpeed and NominalInputSpeed into account.
        /// </summary>
        /// <param name="fourQuadrant">if set to <c>true</c> [four quadrant].</param>
        /// <returns></returns>
        public BoundaryCurves GetBoundaryCurves(bool fourQuadrant)
        {
            double max_torque = Gb.MaxOutTorque.ValueInSI;
            double norm_torque = Gb.NomOutTorque.ValueInSI;
            double max_speed = Gb.MaxInputSpeed.ValueInSI;
            double speed_at_norm_torque = Gb.NomInputSpeed.ValueInSI;

            // Nominal curve is a rectangle: the nominal torque holds up to the nominal input
            // speed, then drops straight to zero at that speed.
            var norm_torque_curve = new Tuple<Vector, Vector>(
                                        new double[] { 0, speed_at_norm_torque, speed_at_norm_torque },
                                        new double[] { norm_torque, norm_torque, 0 });
            // Maximum curve has the same shape, with the maximum torque out to the maximum input
            // speed.
            var max_torque_curve = new Tuple<Vector, Vector>(
                                        new double[] { 0, max_speed, max_speed },
                                        new double[] { max_torque, max_torque, 0 });

            return new BoundaryCurves(norm_torque_curve, max_torque_curve, fourQuadrant, false, true);
        }

    }
}
