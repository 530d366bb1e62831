using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace CalreTra.TcDriveManagerLib
{
  [Serializable]
  [GeneratedCode("xsd", "4.0.30319.33440")]
  [XmlType(AnonymousType = true)]
  public enum RegenTypePrincipleType
  {
    Capacitor = 0,
    Kinetic = 1,
  }

  [Serializable]
  [GeneratedCode("xsd", "4.0.30319.33440")]
  [XmlType(AnonymousType = true)]
  public enum ResolverFbDataTypeSinCosAmplitudeCorrectionMode
  {
    automatic = 0,
    manual = 1,
  }

  [Serializable]
  [GeneratedCode("xsd", "4.0.30319.33440")]
  [XmlType(AnonymousType = true)]
  public enum StepperControlType
  {
    Standard = 0,
    FOCwithEnc = 1,
    Sensorless = 2,
  }

  [Serializable]
  [GeneratedCode("xsd", "4.0.30319.33440")]
  public enum TempSensorConEnum
  {
    [XmlEnum("0: No connect")]
    Item0Noconnect = 0,
    [XmlEnum("1: Feedback port")]
    Item1Feedbackport = 1,
    [XmlEnum("2: Motor cable")]
    Item2MotorCable = 2,
    [XmlEnum("3: Feedback cable")]
    Item3FeedbackCable = 3,
    // Names of the drive manager's pages that no member above stands for.
    Limit = 1003,
  }

  [Serializable]
  [GeneratedCode("xsd", "4.0.30319.33440")]
  public enum TempSensorTypeEnum
  {
    [XmlEnum("0: no switch or sensor")]
    Item0noswitchorsensor = 0,
    [XmlEnum("1: Characteristics Table")]
    Item1CharacteristicsTable = 1,
    [XmlEnum("2: Temperature switch")]
    Item2Temperatureswitch = 2,
    [XmlEnum("3: KTY83-110")]
    Item3KTY83110 = 3,
    [XmlEnum("4: KTY84-130")]
    Item4KTY84130 = 4,
    [XmlEnum("5: PT-1000")]
    Item5Pt1000 = 5,
  }
}
