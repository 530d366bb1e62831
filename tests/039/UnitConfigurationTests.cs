using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;
using TwinCAT.TargetBrowser.Utilities;
using TwinCAT.TargetBrowser.Utilities.Units;
using Xunit;

namespace Tests.TargetBrowserUtilities
{
    public class UnitConfigurationTests
    {
        [Fact]
        public void InstanceAttributesWinOverTheTypesEachKindOnItsOwn()
        {
            var type = new AliasType("T_Temp", new PrimitiveType("LREAL", AdsDatatypeId.ADST_REAL64));
            type.AddAttribute("BaseUnit", "Temperature");
            type.AddAttribute("UserUnit", "Temperature,Fahrenheit,F,1.8,32,0");
            var symbol = new Symbol("MAIN.fTemp", type, 0x4020, 0);
            symbol.AddAttribute("UserUnit", "Temperature,Kelvin,K,1,273.15,0");

            UnitConfiguration config = new AdsSymbolAdaptor(symbol).Unit;

            Assert.Equal(eUnitBase.Temperature, config.Unit.BaseUnit);
            Assert.Equal("Kelvin", config.UserUnit.Name);
            Assert.Equal(273.15, config.UserUnit.Offset);
            Assert.Equal("None", config.Transformation.Name);
            Assert.Equal("K (Temperature)", config.ToString());
        }

        [Fact]
        public void AConfigurationWithoutUserUnitNamesItsTransformationOrBaseUnit()
        {
            var kiloPascal = new Unit(eUnitBase.Pressure, eUnitPrefix.kilo, 1, 0);
            Assert.Equal("kPa (Pressure)", new UnitConfiguration(kiloPascal, null, new UnitTransformation()).ToString());
            Assert.Equal("km/s² (Acceleration)", new UnitConfiguration(kiloPascal, null, new UnitTransformation(eUnitBase.Pressure, eUnitBase.Acceleration, 2, "Sensor")).ToString());
        }

        [Fact]
        public void BaseUnitAttributeGivesUnitScaleOffsetAndPrefix()
        {
            Unit unit = Unit.ReadBaseUnitAttribute("Length;0.5;2;milli");
            Assert.Equal(eUnitBase.Length, unit.BaseUnit);
            Assert.Equal(0.5, unit.ScaleFactor);
            Assert.Equal(2.0, unit.Offset);
            Assert.Equal(eUnitPrefix.milli, unit.Prefix);
            Assert.Equal("mm", unit.PrefixSymbol + unit.Symbol);

            Assert.Equal(eUnitBase.Velocity, Unit.ReadBaseUnitAttribute("3841").BaseUnit);
            // A number without a named base unit gets a symbol from its exponent digits.
            Assert.Equal("kg³m/", Unit.ReadBaseUnitAttribute("31").Symbol);
            Assert.Equal("kg/m", Unit.GetSymbolFromEnumValues("1F"));
            Assert.Equal("0x00000012", Unit.GetEnumHexValue("12"));
        }

        [Fact]
        public void MalformedAttributesFallBackToDefaults()
        {
            Unit unknown = Unit.ReadBaseUnitAttribute("Lenght;0.5;2;milli");
            Assert.Equal(eUnitBase.UnitOfOne, unknown.BaseUnit);
            Assert.Equal(1.0, unknown.ScaleFactor);
            Assert.Equal(eUnitPrefix.none, unknown.Prefix);

            Unit badNumbers = Unit.ReadBaseUnitAttribute("Length;abc;x;huge");
            Assert.Equal(eUnitBase.Length, badNumbers.BaseUnit);
            Assert.Equal(1.0, badNumbers.ScaleFactor);
            Assert.Equal(0.0, badNumbers.Offset);
            Assert.Equal(eUnitPrefix.none, badNumbers.Prefix);

            Assert.Equal("None", DerivedUnit.ReadUserUnitAttribute("Tempreature,F,F,1.8").Name);
            Assert.Equal(eUnitBase.UnitOfOne, UnitTransformation.ReadUnitTransformationAttribute("Voltage;Acceleraton;2").TargetUnit);
        }

        [Fact]
        public void UserUnitAndTransformationAttributesAreRead()
        {
            DerivedUnit user = DerivedUnit.ReadUserUnitAttribute("Velocity,Speed,m/h,3600,0,3");
            Assert.Equal(eUnitBase.Velocity, user.BaseUnit);
            Assert.Equal(3600.0, user.ScaleFactor);
            Assert.Equal(eUnitPrefix.kilo, user.Prefix);
            Assert.Equal("km/h (Speed)", user.ToString());

            UnitTransformation trans = UnitTransformation.ReadUnitTransformationAttribute("Voltage;Acceleration;2.5;Sensor A");
            Assert.Equal(eUnitBase.Voltage, trans.BaseUnit);
            Assert.Equal(eUnitBase.Acceleration, trans.TargetUnit);
            Assert.Equal(2.5, trans.ScaleFactor);
            Assert.Equal("SensorA", trans.Name);
            Assert.Equal("m/s²", trans.Symbol);
        }

        [Fact]
        public void ValuesScaleWithFactorPrefixAndDerivedUnits()
        {
            var millimetre = new Unit(eUnitBase.Length, eUnitPrefix.milli, 0.001, 0);
            Assert.Equal(1.5, millimetre.Scale(1500), 9);
            Assert.Equal(1500.0, millimetre.Scale(1500, (int)eUnitPrefix.milli), 9);

            var celsius = new Unit(eUnitBase.Temperature, eUnitPrefix.none, 0.01, 0);
            Assert.Equal(77.0, new DerivedUnit(celsius, eUnitPrefix.none, 1.8, 32, "Fahrenheit", "F").Scale(2500), 9);
            var speed = new DerivedUnit(new Unit(eUnitBase.Velocity, eUnitPrefix.none, 1, 0), eUnitPrefix.kilo, 3600, 0, "Speed", "m/h");
            Assert.Equal(36.0, speed.Scale(10), 9);
            Assert.Equal(36.0, speed.Scale(10, (int)eUnitPrefix.kilo), 9);
        }

        [Fact]
        public void ACancelledValidationKeepsTheOldValue()
        {
            var unit = new Unit(eUnitBase.Length, eUnitPrefix.none, 1, 0);
            unit.ScaleFactorValidating += (s, e) => e.Cancel = (double)e.Value <= 0;
            unit.ScaleFactor = -2;
            Assert.Equal(1.0, unit.ScaleFactor);
            unit.ScaleFactor = 2;
            Assert.Equal(2.0, unit.ScaleFactor);
        }

        [Fact]
        public void ATransformationNamesItsChangedBaseUnit()
        {
            var trans = new UnitTransformation(eUnitBase.Voltage, eUnitBase.Acceleration, 2.5, "Sensor");
            string changing = null, changed = null;
            trans.PropertyChanging += (s, e) => changing = e.PropertyName;
            trans.PropertyChanged += (s, e) => changed = e.PropertyName;
            trans.BaseUnit = eUnitBase.Current;
            Assert.Equal(new[] { "BaseUnit", "BaseUnit" }, new[] { changing, changed });
        }
    }
}
