using System.Linq;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcMotionDesignerUI.Helper;
using Examples.DriveManager;
using Privalix.TcDriveCommon.Unit;
using Xunit;

namespace Tests.DriveManagerUI
{
    [Collection("Drive base catalogue")]
    public class MotorCurveTests
    {
        [Fact]
        public void CatalogueMotorCurvesAndSafetyFactors()
        {
            Catalogue.Use(true);
            var motor = MotorPoolExtra.Instance.LookupSynchronACMotor("AM8031-0D00-0000");
            var umain = new MDDouble(400, new VoltageUnit());
            // Item1 holds speeds in rad/s and Item2 holds torques. Multiplying by 30/π gives rpm.
            var max = CharacteristicCurveCalc.motorMaximalCharacteristicCurve(motor, umain, false, 8);
            // The peak torque holds up to the corner speed and falls to zero at the highest speed.
            Assert.Equal(9.2, max.Item2.Max(), 3);
            // The first point is the highest speed, where the torque is zero.
            Assert.Equal(0.0, max.Item2[0], 6);
            Assert.True(max.Item1[0] * 30 / System.Math.PI > 7000);
            var bounds = CharacteristicCurveCalc.motorBoundaryCurves(motor, umain, false, 8);
            Assert.Equal(2.519, bounds.NominalCurve.Item2.Max(), 3);
            var safety = CharacteristicCurveCalc.motorSafetyFactorCalculator(motor, umain);
            // 1000 rpm is about 104.7 rad/s.
            double rads = 1000 * System.Math.PI / 30;
            Assert.True(safety.calcNomSafetyFactors(rads, 0.5) > 1);
            // 3 Nm at 5000 rpm lies outside the nominal curve, so the factor drops below one.
            Assert.True(safety.calcNomSafetyFactors(5000 * System.Math.PI / 30, 3) < 1);
            Assert.True(safety.calcMaxSafetyFactors(rads, 0.5) > safety.calcNomSafetyFactors(rads, 0.5));
        }
    }
}
