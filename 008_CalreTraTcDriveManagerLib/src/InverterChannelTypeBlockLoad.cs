/*
 * Keeps the load-side settings of a drive channel (feed constant and its unit, gear ratios,
 * inertias, maximum move distance, application torque or force, and speed) in a ParameterBlock.
 * The block's definition table is picked once, in the constructor, from whether the motor is
 * rotary. Linear and rotary move styles each keep their own feed constant and unit pair, and
 * switching MoveStyle copies the active pair into the block. For linear loads the feed constant
 * and maximum move distance are also cached in meters, so a unit change converts them. The
 * overridden setters raise PropertyChanged only when the stored value changes, and Equals and
 * CopyTo walk the same definition table.
 */
using CalreTra.TcBaseData;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using static CalreTra.TcDriveManagerLib.SyncMotorVmaxForNcFavoriteOptionEnum;
using UnitType = Privalix.TcDriveCommon.Systems.UnitType;

namespace CalreTra.TcDriveManagerLib
{
    public class InverterChannelTypeBlockLoad : ParameterBlock, IDriveTree
    {
        #region field list
        /// <summary>
        /// Current move style. It starts at the enum's default value, so assigning that same value
        /// to MoveStyle is ignored and pushes no feed constant pair into the block.
        /// </summary>
        private Privalix.TcDriveCommon.Unit.MoveStyle loadMoveStyle;
        /// <summary>
        /// Backing field for IsFeedConstantFixToUnit. When true, the feed constant follows the
        /// FeedConstantUnitValueDic entry for the current unit instead of being converted.
        /// </summary>
        private bool isFeedConstantFixToUnit = false;
        /// <summary>
        /// Linear feed constant in meters. UpateLinearFeedConstantInM keeps it in step, and the
        /// FeedConstantUnit setter uses it to re-express the feed constant in a new unit.
        /// </summary>
        private double linearFeedConstantInM = 0.06;
        /// <summary>
        /// Linear maximum move distance in meters. It stays 0 until a linear MaxMoveDistance write,
        /// ReadXml or CopyTo fills it.
        /// </summary>
        private double linearMaxMoveDistanceInM;

        /// <summary>
        /// value =0 means TRANSLATORY, value =8 means ROTARY
        /// </summary>
        private LoadFeedConstantValueUnit rotatoryFeedConstantValueUnit = new LoadFeedConstantValueUnit(MoveStyle.Rotary);
        /// <summary>
        /// Each move style keeps a separate feed constant and unit, so switching between linear and
        /// rotary restores the pair last used for that style instead of reinterpreting one number.
        /// </summary>
        private LoadFeedConstantValueUnit translatoryFeedConstantValueUnit = new LoadFeedConstantValueUnit(MoveStyle.Linear);
        /// <summary>
        /// Single converter shared by every conversion in this class. Each use sets UnitEnum
        /// immediately before converting.
        /// </summary>
        private DistanceUnit distanceUnit = new DistanceUnit();

        #endregion

        #region Constructor
        /// <summary>
        /// The definition table is handed to the base only here. Later changes to IsMotorRotary
        /// only switch which table Equals and CopyTo walk.
        /// </summary>
        public InverterChannelTypeBlockLoad(bool isMotorRotary, bool isLinearUnitOnly)
            : base(isMotorRotary ? rotary_parameterDefinition : linear_parameterDefinition)
        {
            IsMotorRotary = isMotorRotary;
            IsOnlyLinearMoveAllowed = isLinearUnitOnly;
            IsFeedConstantFixToUnit = false;
            IsFeedConstantFixed = false;
            // Gear ratios start at 1 because checkParameter rejects values of 0 or below at
            // indexes 2 and 3, which are the two gear ratio entries in both tables.
            GearRatioLoadSide = 1;
            GearRatioMotorSide = 1;
            GearboxInertia = 0;
            LoadInertiaMassReflectedOnGearbox = 0;
        }

        #endregion

        #region properties
        public Privalix.TcDriveCommon.Unit.MoveStyle MoveStyle
        {
            set
            {
                // Reassigning the current style is a no-op, so the stored pair is not pushed
                // again.
                if (loadMoveStyle == value)
                {
                    return;
                }
                loadMoveStyle = value;

                //-> SINAMICS4TC-494:Motor does not rotate in the opposite directionwhen the axis is a linear axis and the feed constant is negative
                var tmpValue = loadMoveStyle == MoveStyle.Linear ? translatoryFeedConstantValueUnit : rotatoryFeedConstantValueUnit;
                // The newly active style's own feed constant and unit are loaded into the block,
                // so a value kept for one style, negative ones included, comes back on switching.
                // Calling the base methods skips this class's overrides, so no PropertyChanged is
                // raised and the meter caches are not recomputed here.
                base.SetParameter("FeedConstant", tmpValue.FeedConstant);
                base.SetTextParameter("FeedConstantUnit", tmpValue.FeedConstantUnit, null);
            }
            get
            {
                return loadMoveStyle;
            }
        }

        public bool IsMotorRotary
        {
            get;
            set;
        }


        public bool IsOnlyLinearMoveAllowed
        {
            get;
            set;
        }

        public SyncMotorVmaxForNcFavoriteOptionEnum SyncMotorVmaxForNcFavoriteOption { get; set; }

        /// <summary>
        /// Only stored, written to XML and read back in this class; no logic here depends on it.
        /// </summary>
        public bool IsFeedConstantFixed { get; set; }

        public bool IsFeedConstantFixToUnit
        {
            get
            {
                return isFeedConstantFixToUnit;
            }
            set
            {
                if (isFeedConstantFixToUnit == value)
                {
                    return;
                }
                isFeedConstantFixToUnit = value;
                // Turning the flag on snaps FeedConstant to the dictionary value for the current
                // unit, if that unit has an entry; turning it off keeps the value. Example: unit
                // "mm" and dictionary {"mm": 5} make FeedConstant 5.
                if (isFeedConstantFixToUnit && FeedConstantUnitValueDic != null && !String.IsNullOrEmpty(FeedConstantUnit)
                    && FeedConstantUnitValueDic.ContainsKey(FeedConstantUnit))
                {
                    FeedConstant = FeedConstantUnitValueDic[FeedConstantUnit];
                }
            }
        }

        /// <summary>
        /// Refreshes the meter cache from the block's feed constant and the active unit after every
        /// FeedConstant write. In rotary style the cache is left alone, keeping the last linear
        /// value.
        /// </summary>
        private void UpateLinearFeedConstantInM()
        {
            if (loadMoveStyle == MoveStyle.Linear)
            {
                distanceUnit.UnitEnum = GetUnitEnum(FeedConstantUnit);
                linearFeedConstantInM = distanceUnit.ConvertToSI(FeedConstant);
            }
        }

        /// <summary>
        /// Optional fixed feed constant per unit string, consulted only while
        /// IsFeedConstantFixToUnit is true. Null means no fixed values.
        /// </summary>
        public Dictionary<String, double> FeedConstantUnitValueDic { get; set; }

        public double FeedConstant
        {
            get
            {
                return GetParameter("FeedConstant");
            }
            set
            {
                // The overridden SetParameter stores the value, notifies on change and refreshes
                // the meter cache. The value is then mirrored into the active style's pair so a
                // later MoveStyle switch restores it.
                SetParameter("FeedConstant", value);
                if (loadMoveStyle == MoveStyle.Linear)
                {
                    translatoryFeedConstantValueUnit.FeedConstant = value;
                }
                else
                {
                    rotatoryFeedConstantValueUnit.FeedConstant = value;
                }
            }
        }

        public List<string> FeedConstantUnits
        {
            get
            {
                // The offered unit list comes from the active style's pair.
                if (loadMoveStyle == MoveStyle.Linear)
                {
                    return this.translatoryFeedConstantValueUnit.FeedConstantUnits;
                }
                else
                {
                    return this.rotatoryFeedConstantValueUnit.FeedConstantUnits;
                }
            }
        }

        /// <summary>
        /// mm or inch for Rotary, m or inch for Linear
        /// </summary>
        public string FeedConstantUnit
        {
            get
            {
                // Read from the active style's pair rather than the block's text parameter. The
                // setter and the MoveStyle setter write both.
                if (loadMoveStyle == MoveStyle.Linear)
                {
                    return this.translatoryFeedConstantValueUnit.FeedConstantUnit;
                }
                else
                {
                    return this.rotatoryFeedConstantValueUnit.FeedConstantUnit;
                }
            }
            set    //Enum FeedConstantUnits {m, mm, inch}
            {
                // The block's text is written first through the override, which notifies only if
                // the text differs.
                base.SetTextParameter("FeedConstantUnit", value, null);
                if (loadMoveStyle == MoveStyle.Linear)
                {
                    // The linear pair's unit is updated before FeedConstant is written, so the
                    // meter cache refresh inside SetParameter uses the new unit.
                    this.translatoryFeedConstantValueUnit.FeedConstantUnit = value;
                    if (IsFeedConstantFixToUnit)
                    {
                        // With the flag set, FeedConstant takes the dictionary value for the new
                        // unit. Without an entry, the old number stays and is now read in the new
                        // unit.
                        if (FeedConstantUnitValueDic != null && FeedConstantUnitValueDic.ContainsKey(value))
                        {
                            FeedConstant = FeedConstantUnitValueDic[value];
                        }
                    }
                    else
                    {
                        // Without the flag, the same physical length is kept: the cached meters
                        // are converted into the new unit, for example re-expressed in millimeters
                        // when value is "mm".
                        distanceUnit.UnitEnum = GetUnitEnum(value);
                        FeedConstant = distanceUnit.ConvertFromSI(linearFeedConstantInM);
                    }

                    //maxMoveDistance 
                    distanceUnit.UnitEnum = GetUnitEnum(value);
                    MaxMoveDistance = distanceUnit.ConvertFromSI(linearMaxMoveDistanceInM);
                }
                else
                {
                    // In rotary style nothing is converted; only the pair's unit changes, with its
                    // own change notification.
                    if (rotatoryFeedConstantValueUnit.FeedConstantUnit != value)
                    {
                        this.rotatoryFeedConstantValueUnit.FeedConstantUnit = value;
                        OnPropertyChanged("FeedConstantUnit");
                    }
                }
            }
        }

        /// <summary>
        /// Only "mm" selects millimeter. "m" and every other string, null included, give meter.
        /// </summary>
        private DistanceUnit.DistanceUnitEnum GetUnitEnum(String unitStr)
        {
            DistanceUnit.DistanceUnitEnum distanceUnitEnum = DistanceUnit.DistanceUnitEnum.meter;
            if (unitStr == "mm")
                distanceUnitEnum = DistanceUnit.DistanceUnitEnum.millimeter;
            if (unitStr == "m")
                distanceUnitEnum = DistanceUnit.DistanceUnitEnum.meter;
            return distanceUnitEnum;
        }

        public int GearRatioMotorSide
        {
            get
            {
                // Read and written as integer parameters by name. The SetIntParameter override
                // notifies only on an actual change.
                return GetIntParameter(DriveManagerParaNames.GearRatioMotorSide);
            }
            set
            {
                SetIntParameter(DriveManagerParaNames.GearRatioMotorSide, value);
            }
        }

        public int GearRatioLoadSide
        {
            get
            {
                return GetIntParameter(DriveManagerParaNames.GearRatioLoadSide);
            }
            set
            {
                SetIntParameter(DriveManagerParaNames.GearRatioLoadSide, value);
            }
        }

        /// <summary>
        /// Same pattern as the feed constant cache: it converts with the feed constant's unit and
        /// only in linear style.
        /// </summary>
        private void UpateLinearMaxMoveDistanceInM()
        {
            if (loadMoveStyle == MoveStyle.Linear)
            {
                distanceUnit.UnitEnum = GetUnitEnum(FeedConstantUnit);
                linearMaxMoveDistanceInM = distanceUnit.ConvertToSI(MaxMoveDistance);
            }
        }

        public double MaxMoveDistance
        {
            get
            {
                return GetParameter("MaxMoveDistance");
            }
            set
            {
                // Goes through the SetParameter override, which also refreshes
                // linearMaxMoveDistanceInM in linear style.
                SetParameter("MaxMoveDistance", value);
            }
        }

        public double GearboxInertia
        {
            get
            {
                return GetParameter("GearboxInertia");
            }
            set
            {
                SetParameter("GearboxInertia", value);
            }
        }

        public double LoadInertiaMassReflectedOnGearbox
        {
            get
            {
                return GetParameter("LoadInertiaMassReflectedOnGearbox");
            }
            set
            {
                SetParameter("LoadInertiaMassReflectedOnGearbox", value);
            }
        }

        public double LoadInertiaMass
        {
            get
            {
                return GetParameter("LoadInertiaMass");
            }
            set
            {
                SetParameter("LoadInertiaMass", value);
            }
        }

        public double MaxApplicationTorqueForce
        {
            get
            {
                return GetParameter("MaxApplicationTorqueForce");
            }
            set
            {
                SetParameter("MaxApplicationTorqueForce", value);
            }
        }

        public double MaxApplicationSpeed
        {
            get
            {
                return GetParameter("MaxApplicationSpeed");
            }
            set
            {
                SetParameter("MaxApplicationSpeed", value);
            }
        }

        /// <summary>
        /// Hidden from property browsers by Browsable(false).
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        public bool? IsFeedConstantSetFromDM1 { get; set; }
        #endregion

        #region public Methods

        public override void SetParameter(String propName, double val)
        {
            // Feed constant and maximum move distance pass a null digit count, so they are
            // compared with AboutEqual. Their meter caches are then refreshed even when the value
            // was unchanged. Every other double uses the 5-digit comparison.
            if (propName == "FeedConstant")
            {
                setDoubleParameter(propName, val, null);
                UpateLinearFeedConstantInM();
            }
            else if (propName == "MaxMoveDistance")
            {
                setDoubleParameter(propName, val, null);
                UpateLinearMaxMoveDistanceInM();
            }
            else
            {
                setDoubleParameter(propName, val);
            }
        }
        public override void SetTextParameter(String propName, String val, CultureInfo culture = null)
        {
            // Exact, case-sensitive string comparison decides whether to write and notify.
            if (GetTextParameter(propName) != val)
            {
                base.SetTextParameter(propName, val);
                OnPropertyChanged(propName);
            }
        }

        /// <summary>
        /// Skips the write and the event when the new value is judged equal to the stored one. A
        /// digit count selects Extra.HasMinimalDifference at that many digits; null selects
        /// Extra.AboutEqual.
        /// </summary>
        private void setDoubleParameter(String propName, double value, int? digits = 5)
        {
            var currentVal = GetParameter(propName);
            if (digits.HasValue)
            {
                if (Extra.HasMinimalDifference(currentVal, value, digits.Value) == false)
                {
                    base.SetParameter(propName, value);
                    OnPropertyChanged(propName);
                }
            }
            else
            {
                if (Extra.AboutEqual(currentVal, value) == false)
                {
                    base.SetParameter(propName, value);
                    OnPropertyChanged(propName);
                }
            }
        }

        public override void SetIntParameter(String propName, int val)
        {
            // Exact integer comparison; an unchanged value is neither written nor announced.
            if (GetIntParameter(propName) != val)
            {
                base.SetIntParameter(propName, val);
                OnPropertyChanged(propName);
            }
        }

        #endregion

        #region public events
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event synchronously on the calling thread; with no subscribers nothing
        /// happens.
        /// </summary>
        private void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke((object)this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }


        }
        #endregion

        #region IEquatable
        public override bool Equals(Object obj)
        {
            // Two loads are equal only if both are this type, agree on the three flags, and match
            // on every parameter of this instance's table. Integers must match exactly, doubles by
            // AboutEqual, and text case-insensitively.
            if (!(obj is InverterChannelTypeBlockLoad))
            {
                return false;
            }
            InverterChannelTypeBlockLoad other = obj as InverterChannelTypeBlockLoad;

            if (IsMotorRotary != other.IsMotorRotary)
            {
                return false;
            }
            if (MoveStyle != other.MoveStyle)
            {
                return false;
            }
            if (IsOnlyLinearMoveAllowed != other.IsOnlyLinearMoveAllowed)
            {
                return false;
            }

            // The table comes from this instance's IsMotorRotary. The flags already matched, so
            // other is walked with the same table.
            ParameterDefinition[] paraDefinition = rotary_parameterDefinition;
            if (!IsMotorRotary)
            {
                paraDefinition = linear_parameterDefinition;
            }
            foreach (var para in paraDefinition)
            {
                if (para.paramType == ParameterDefinition.ParameterType.INTERGER)
                {
                    if (GetIntParameter(para.propertyName) != other.GetIntParameter(para.propertyName))
                    {
                        return false;
                    }
                }
                else if (para.paramType == ParameterDefinition.ParameterType.FLOATING_POINT)
                {
                    if (Extra.AboutEqual(GetParameter(para.propertyName), other.GetParameter(para.propertyName)) == false)
                    {
                        return false;
                    }
                }
                else if (para.paramType == ParameterDefinition.ParameterType.TEXT)
                {
                    if (String.Compare(GetTextParameter(para.propertyName), other.GetTextParameter(para.propertyName), true) != 0)
                    {
                        return false;
                    }
                }
            }
            return true;

        }

        public override int GetHashCode()
        {
            // Combines the three flags with the exact LoadInertiaMass value.
            return (IsMotorRotary, MoveStyle, IsOnlyLinearMoveAllowed, LoadInertiaMass).GetHashCode();
        }
        #endregion

        #region IXmlSerializer
        public override void WriteXml(XmlWriter writer)
        {
            if (writer != null)
            {
                writer.WriteStartElement("Load");

                // The enum name is written here and read back with Enum.Parse.
                writer.WriteAttributeString("MoveStyle", MoveStyle.ToString());

                // Flag attributes are written only when true. ReadXml leaves a property unchanged
                // when its attribute is missing.
                if (IsOnlyLinearMoveAllowed)
                {
                    writer.WriteAttributeString("IsOnlyLinearMoveAllowed", XmlConvert.ToString(IsOnlyLinearMoveAllowed));
                }

                if (IsFeedConstantFixToUnit)
                {
                    writer.WriteAttributeString("IsFeedConstantFixToUnit", XmlConvert.ToString(IsFeedConstantFixToUnit));
                }
                if (IsFeedConstantFixed)
                {
                    writer.WriteAttributeString("IsFeedConstantFixed", XmlConvert.ToString(IsFeedConstantFixed));
                }
                // IsMotorRotary is a child element, written before the base block's own content.
                writer.WriteElementString("IsMotorRotary", XmlConvert.ToString(IsMotorRotary));
                base.WriteXml(writer);
                if (this.FeedConstantUnitValueDic != null)
                {
                    writer.WriteStartElement("FeedConstantUnitValueDic");
                    foreach (var keyValuePair in FeedConstantUnitValueDic)
                    {
                        writer.WriteStartElement("UnitValuePair");
                        writer.WriteAttributeString("Unit", keyValuePair.Key);
                        // Invariant culture keeps the decimal separator independent of locale.
                        // ReadXml parses with the same culture.
                        writer.WriteAttributeString("Value", keyValuePair.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        internal void ReadXml(XElement xeleThis)
        {
            #region read self properties
            // Order matters: MoveStyle comes first (pushing that style's pair), then the flags,
            // then the base parameters that overwrite the block, then the dictionary, and last the
            // caches, which need both the final unit and values. A null element does nothing.
            if (xeleThis != null)
            {
                var attr = xeleThis.Attribute("MoveStyle");
                if (attr != null)
                {
                    // Enum.Parse throws on a name that is not a MoveStyle member.
                    MoveStyle = (MoveStyle)Enum.Parse(typeof(MoveStyle), attr.Value);
                }
                var attr2 = xeleThis.Attribute("IsOnlyLinearMoveAllowed");
                if (attr2 != null)
                {
                    IsOnlyLinearMoveAllowed = XmlConvert.ToBoolean(attr2.Value);
                }
                var attr3 = xeleThis.Attribute("IsFeedConstantFixToUnit");
                if (attr3 != null)
                {
                    // The setter runs against the dictionary held before reading. Any FeedConstant
                    // it sets is overwritten by the base read below.
                    IsFeedConstantFixToUnit = XmlConvert.ToBoolean(attr3.Value);
                }
                var attr4 = xeleThis.Attribute("IsFeedConstantFixed");
                if (attr4 != null)
                {
                    IsFeedConstantFixed = XmlConvert.ToBoolean(attr4.Value);
                }

                // An "IsRotary" element takes precedence; "IsMotorRotary", the name WriteXml uses,
                // is the fallback.
                var motorIsRotaryElement = xeleThis.Element("IsRotary");
                if (motorIsRotaryElement == null)
                {
                    motorIsRotaryElement = xeleThis.Element("IsMotorRotary");
                }
                if (motorIsRotaryElement != null)
                {
                    IsMotorRotary = XmlConvert.ToBoolean(motorIsRotaryElement.Value);
                }

                #endregion
                #region read base
                // The base parser gets a fresh XmlReader over the element's serialized text, so it
                // sees the whole element, attributes included.
                base.ReadXml(XmlReader.Create(new System.IO.StringReader(xeleThis.ToString())));
                #endregion

                #region read items
                var eleFeedConstantUnitValueDic = xeleThis.Element("FeedConstantUnitValueDic");
                if (eleFeedConstantUnitValueDic != null)
                {
                    var unitValuePairEleList = eleFeedConstantUnitValueDic.Elements("UnitValuePair");
                    // Elements never returns null, so an empty FeedConstantUnitValueDic element
                    // produces an empty dictionary rather than null.
                    if (unitValuePairEleList != null)
                    {
                        FeedConstantUnitValueDic = new Dictionary<string, double>();
                        foreach (var ele in unitValuePairEleList)
                        {
                            var unitAttri = ele.Attribute("Unit");
                            var valueAttri = ele.Attribute("Value");
                            if (unitAttri != null && valueAttri != null)
                            {
                                // Pairs missing either attribute are skipped. A repeated Unit
                                // makes Add throw, and Value must be an invariant-culture number.
                                this.FeedConstantUnitValueDic.Add(unitAttri.Value, Double.Parse(valueAttri.Value, CultureInfo.InvariantCulture));
                            }
                        }
                    }
                }
                #endregion
                //-> calculate the data that need to be cached.
                if (loadMoveStyle == MoveStyle.Linear)
                {
                    // The meter caches are computed from the unit text just read. FeedConstantUnit
                    // is then reassigned with that same text to set the linear pair's unit.
                    // Without fix-to-unit the round trip leaves the values as read; with
                    // fix-to-unit and an entry, FeedConstant becomes that entry.
                    distanceUnit.UnitEnum = GetUnitEnum(GetTextParameter("FeedConstantUnit"));
                    linearFeedConstantInM = this.distanceUnit.ConvertToSI(FeedConstant);
                    linearMaxMoveDistanceInM = this.distanceUnit.ConvertToSI(MaxMoveDistance);
                    FeedConstantUnit = GetTextParameter("FeedConstantUnit");
                }
                else
                {
                    // The rotary pair is filled straight from the block, with no conversion or
                    // event.
                    this.rotatoryFeedConstantValueUnit.FeedConstantUnit = GetTextParameter("FeedConstantUnit");
                    this.rotatoryFeedConstantValueUnit.FeedConstant = FeedConstant;
                }
            }
        }


        #endregion

        #region private prop

        /// <summary>
        /// Entry order is significant: checkParameter addresses the gear ratios by indexes 2 and 3,
        /// and both tables keep the same names in the same order.
        /// </summary>
        private static readonly ParameterDefinition[] rotary_parameterDefinition =
        {
                new TextParameterDefinition("FeedConstantUnit", "Feed constant unit", UnitType.SCALAR,""),
                new DoubleParameterDefinition("FeedConstant", "Feed constant", UnitType.SCALAR,""),
                new DoubleParameterDefinition(DriveManagerParaNames.GearRatioMotorSide, "GearRatioMotorSide", UnitType.SCALAR,""),
                new DoubleParameterDefinition(DriveManagerParaNames.GearRatioLoadSide, "GearRatioLoadSide", UnitType.SCALAR,""),
                new DoubleParameterDefinition("GearboxInertia", " Gearbox inertia", UnitType.INERTIA,""),
                new DoubleParameterDefinition("LoadInertiaMassReflectedOnGearbox", " Load inertia (reflected on gearbox)", UnitType.INERTIA,""),
                new DoubleParameterDefinition("MaxMoveDistance", "Max move distance", UnitType.SCALAR,""),
                new DoubleParameterDefinition("LoadInertiaMass", "Load inertia", UnitType.INERTIA,""),
                new DoubleParameterDefinition("MaxApplicationTorqueForce", "MaxApplication torque", UnitType.TORQUE,""),
                new DoubleParameterDefinition("MaxApplicationSpeed", "MaxApplication speed", UnitType.ROT_VELOCITY,""),
         };

        /// <summary>
        /// Differs from the rotary table only in treating LoadInertiaMass as a mass and
        /// MaxApplicationTorqueForce as a force.
        /// </summary>
        private static readonly ParameterDefinition[] linear_parameterDefinition =
        {
                new TextParameterDefinition("FeedConstantUnit", "Feed constant unit", UnitType.SCALAR,""),
                new DoubleParameterDefinition("FeedConstant", "Feed constant", UnitType.SCALAR,""),
                new DoubleParameterDefinition(DriveManagerParaNames.GearRatioMotorSide, "GearRatioMotorSide", UnitType.SCALAR,""),
                new DoubleParameterDefinition(DriveManagerParaNames.GearRatioLoadSide, "GearRatioLoadSide", UnitType.SCALAR,""),
                new DoubleParameterDefinition("GearboxInertia", " Gearbox inertia", UnitType.INERTIA,""),
                new DoubleParameterDefinition("LoadInertiaMassReflectedOnGearbox", " Load inertia (reflected on gearbox)", UnitType.INERTIA,""),
                new DoubleParameterDefinition("MaxMoveDistance", "Max move distance", UnitType.SCALAR,""),
                new DoubleParameterDefinition("LoadInertiaMass", "Load mass", UnitType.MASS,""),
                new DoubleParameterDefinition("MaxApplicationTorqueForce", "MaxApplication force", UnitType.FORCE,""),
                new DoubleParameterDefinition("MaxApplicationSpeed", "MaxApplication speed", UnitType.ROT_VELOCITY,""),

         };
        #endregion

        protected override string BaseTagName
        {
            get
            {
                // Tag name handed to the base block.
                return "InverterChannelTypeBlockLoad";
            }
        }

        protected override void checkParameter(uint idx)
        {
            // Indexes 2 and 3 are the gear ratio entries. A value of 0 or below throws
            // ParametrizationLowBoundException with bound 0; other indexes pass unchecked.
            switch (idx)
            {
                case 2:
                case 3:
                    {
                        if (this.GetIntParameter(idx) <= 0)
                        {
                            throw new ParametrizationLowBoundException(this, idx, 0.0);
                        }
                        break;
                    }
                default:
                    break;
            }
        }


        #region IDriveTree
        public IDriveTree Parent { get; set; }
        #endregion

        #region CopyTo

        public void CopyTo(InverterChannelTypeBlockLoad target)
        {
            // Private state is copied directly, bypassing the setters, so the target's move style
            // change pushes nothing and raises no event. A null target does nothing.
            if (target != null)
            {
                target.IsMotorRotary = IsMotorRotary;
                target.loadMoveStyle = loadMoveStyle;
                target.rotatoryFeedConstantValueUnit.FeedConstant = rotatoryFeedConstantValueUnit.FeedConstant;
                target.rotatoryFeedConstantValueUnit.FeedConstantUnit = rotatoryFeedConstantValueUnit.FeedConstantUnit;
                target.translatoryFeedConstantValueUnit.FeedConstant = translatoryFeedConstantValueUnit.FeedConstant;
                target.translatoryFeedConstantValueUnit.FeedConstantUnit = translatoryFeedConstantValueUnit.FeedConstantUnit;
                target.IsOnlyLinearMoveAllowed = this.IsOnlyLinearMoveAllowed;
                // Assigned through the property. If this turns the flag on, its setter applies the
                // target's current dictionary and unit before the dictionary below is copied; the
                // parameter loop then overwrites the block's FeedConstant with the source value.
                target.IsFeedConstantFixToUnit = this.IsFeedConstantFixToUnit;
                // The caches are copied raw. In linear style the loop's FeedConstant and
                // MaxMoveDistance writes recompute them from the target's copied unit.
                target.linearFeedConstantInM = linearFeedConstantInM;
                target.linearMaxMoveDistanceInM = linearMaxMoveDistanceInM;

                // Deep copy of the dictionary. A null source dictionary leaves the target's own
                // dictionary as it was.
                if (this.FeedConstantUnitValueDic != null)
                {
                    target.FeedConstantUnitValueDic = new Dictionary<string, double>();
                    foreach (var keyValue in this.FeedConstantUnitValueDic)
                    {
                        target.FeedConstantUnitValueDic.Add(keyValue.Key, keyValue.Value);
                    }
                }

                // The table follows the source's IsMotorRotary, which was just copied to the
                // target.
                ParameterDefinition[] paraDefinition = rotary_parameterDefinition;
                if (!this.IsMotorRotary)
                {
                    paraDefinition = linear_parameterDefinition;
                }
                foreach (var para in paraDefinition)
                {
                    if (para.paramType == ParameterDefinition.ParameterType.INTERGER)
                    {
                        target.SetIntParameter(para.propertyName, this.GetIntParameter(para.propertyName));
                    }
                    else if (para.paramType == ParameterDefinition.ParameterType.FLOATING_POINT)
                    {
                        target.SetParameter(para.propertyName, this.GetParameter(para.propertyName));
                    }
                    else if (para.paramType == ParameterDefinition.ParameterType.TEXT)
                    {
                        // Text goes through the notifying override; the pairs' units were already
                        // copied above.
                        target.SetTextParameter(para.propertyName, this.GetTextParameter(para.propertyName));
                    }
                }
            }

        }

        #endregion

    }
}
