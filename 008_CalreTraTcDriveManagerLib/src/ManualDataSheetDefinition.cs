/*
 * Builds editable data-sheet parameter sets. Each Ensure call on
 * ManualDataSheetParameterCollection registers or updates a typed parameter definition and its
 * value in the inherited ParameterCollection, and keeps one ManualDataSheetItemWrapper per
 * definition that holds its default and config mode. A collection can hold child collections; a
 * new child is cloned from the first child's wrappers. The Get...ParameterTypeList methods walk
 * the wrappers in insertion order, keep those whose property name matches a member of the target
 * name enum, convert numbers from SI into the model's default unit and write them as
 * invariant-culture strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerLib
{
    public class PasswordProtectedStateAndLevel
    {
        public bool IsPasswordProtected;
        public int PasswordProtectedLevel;
        public string DefaultPassword;
    }

    /// <summary>
    /// Pairs one parameter definition with the defaults used to create it. DefaultValue is filled
    /// by the double, int and array Ensure methods, and DefaultText by the text and enum ones.
    /// ConfigMode and ArraySize are stored here and read back only by AddChild in this code.
    /// </summary>
    public class ManualDataSheetItemWrapper
    {
        public ManualDataSheetItemWrapper(ParameterDefinition paradef)
        {
            ParaDef = paradef;
        }

        public ParameterDefinition ParaDef { get; set; }

        public double DefaultValue { get; set; }

        public string DefaultText { get; set; }

        public int ConfigMode { get; set; }

        public int ArraySize { get; set; }

        public String Comment { get; set; }
    }

    public class ManualDataSheetParameterCollection : ParameterCollection
    {
        /// <summary>
        /// Backing list for Childs, created on first access of the property.
        /// </summary>
        List<ManualDataSheetParameterCollection> childs;
        public ManualDataSheetParameterCollection()
        {
            ItemWrappers = new List<ManualDataSheetItemWrapper>();
        }
        public List<ManualDataSheetItemWrapper> ItemWrappers { get; protected set; }
        /// <summary>
        /// Set to false for children made by AddChild; nothing else in this class reads it.
        /// </summary>
        public bool Fixed { get; set; }

        //Ensure Parameter Wrapper
        public ManualDataSheetItemWrapper EnsureDoubleItemWrapper(string propname, string displayname
                                                                    , UnitType unitType = UnitType.SCALAR
                                                                    , double defaultvalue = 0.0, int configMode = 0)
        {
            ParameterDefinition pd = HasParameter(propname) ? GetParameterDefinition(propname) : null;
            var doulbeParaDef = (DoubleParameterDefinition)pd;
            if (doulbeParaDef == null)
            {
                doulbeParaDef = new DoubleParameterDefinition(propname, displayname, unitType);
                AddParameter(doulbeParaDef, defaultvalue);
            }
            else
            {
                SetParameter(propname, defaultvalue);
            }

            // Wrappers are matched by reference to the definition object, so a definition replaced
            // in the base collection would get a second wrapper.
            var wrapper = ItemWrappers.FirstOrDefault(w => w.ParaDef == doulbeParaDef);
            if(wrapper == null)
            {
                wrapper = new ManualDataSheetItemWrapper(doulbeParaDef) { DefaultValue = defaultvalue, ConfigMode = configMode };
                ItemWrappers.Add(wrapper);
            }
            else
            {
                wrapper.DefaultValue = defaultvalue;
            }
            return wrapper;
        }

        /// <summary>
        /// Same get-or-create pattern as EnsureDoubleItemWrapper, for integer parameters. The int
        /// default is also kept as a double in the wrapper's DefaultValue.
        /// </summary>
        public ManualDataSheetItemWrapper EnsureIntItemWrapper(string propname, string displayname
                                                                , UnitType unitType = UnitType.SCALAR
                                                                , int defaultvalue = 0, int configMode = 0)
        {
            ParameterDefinition pd = HasParameter(propname) ? GetParameterDefinition(propname) : null;
            var intParaDef = (IntParameterDefinition)pd;
            if (intParaDef == null)
            {
                intParaDef = new IntParameterDefinition(propname, displayname, unitType);
                AddParameter(intParaDef, defaultvalue);
            }
            else
            {
                SetParameter(propname, defaultvalue);
            }

            var wrapper = ItemWrappers.FirstOrDefault(w => w.ParaDef == intParaDef);
            if (wrapper == null)
            {
                wrapper = new ManualDataSheetItemWrapper(intParaDef) { DefaultValue = defaultvalue, ConfigMode = configMode };
                ItemWrappers.Add(wrapper);
            }
            else
            {
                wrapper.DefaultValue = defaultvalue;
            }
            return wrapper;
        }

        /// <summary>
        /// Same pattern for enumeration parameters. enumTexts is used only when the definition is
        /// first created; later calls keep the original list.
        /// </summary>
        public ManualDataSheetItemWrapper EnsureEnumItemWrapper(string propname, string displayname, List<string> enumTexts
                                                                 , string defaultText = null, int configMode = 0)
        {
            ParameterDefinition pd = HasParameter(propname) ? GetParameterDefinition(propname) : null;
            var enumParaDef = (EnumParameterDefinition)pd;
            if (enumParaDef == null)
            {
                enumParaDef = new EnumParameterDefinition(propname, displayname, enumTexts);
                AddParameter(enumParaDef, defaultText);
            }
            else
            {
                // A null or empty defaultText leaves the current value in place. The wrapper's
                // DefaultText is still overwritten below, even with null.
                if(!string.IsNullOrEmpty(defaultText))
                {
                    SetTextParameter(propname, defaultText);
                }
            }

            var wrapper = ItemWrappers.FirstOrDefault(w => w.ParaDef == enumParaDef);
            if (wrapper == null)
            {
                wrapper = new ManualDataSheetItemWrapper(enumParaDef) { DefaultText = defaultText, ConfigMode = configMode };
                ItemWrappers.Add(wrapper);
            }
            else
            {
                wrapper.DefaultText = defaultText;
            }
            return wrapper;
        }

        /// <summary>
        /// Same pattern for text parameters. Unlike the enum variant, an existing value is
        /// overwritten even when defaultText is null or empty.
        /// </summary>
        public ManualDataSheetItemWrapper EnsureTextItemWrapper(string propname, string displayname
                                                                 , string defaultText = null, int configMode = 0)
        {
            ParameterDefinition pd = HasParameter(propname) ? GetParameterDefinition(propname) : null;
            var textParaDef = (TextParameterDefinition)pd;
            if (textParaDef == null)
            {
                textParaDef = new TextParameterDefinition(propname, displayname);
                AddParameter(textParaDef, defaultText);
            }
            else
            {
                SetTextParameter(propname, defaultText);
            }

            var wrapper = ItemWrappers.FirstOrDefault(w => w.ParaDef == textParaDef);
            if (wrapper == null)
            {
                wrapper = new ManualDataSheetItemWrapper(textParaDef) { DefaultText = defaultText, ConfigMode = configMode };
                ItemWrappers.Add(wrapper);
            }
            else
            {
                wrapper.DefaultText = defaultText;
            }
            return wrapper;
        }

        /// <summary>
        /// Get-or-create for a vector parameter of nSize elements. Every element starts at 0.0;
        /// defaultvalue is only recorded on a new wrapper and is not written into the vector.
        /// </summary>
        public ManualDataSheetItemWrapper EnsureDoubleArrayItemWrapper(string propname, string displayname, int nSize
                                                                    , UnitType unitType = UnitType.SCALAR
                                                                    , double defaultvalue = 0.0,int configMode = 0)
        {
            ParameterDefinition pd = HasParameter(propname) ? GetParameterDefinition(propname) : null;
            var doubleArrayParaDef = (DoubleArrayParameterDefinition)pd;
            if(doubleArrayParaDef == null)
            {
                doubleArrayParaDef = new DoubleArrayParameterDefinition(propname, displayname, unitType);
                var vec = new Vector(nSize, 0.0);
                AddParameter(doubleArrayParaDef, vec);
                // The zero vector is set explicitly after AddParameter, so the stored value is
                // that vector regardless of how AddParameter treats its default argument.
                SetVectorParameter(propname, vec);
            }
            else
            {
                var vec = GetVectorParameter(doubleArrayParaDef.propertyName);
                // Only a size change replaces the stored vector. For example, going from 4 to 6
                // elements swaps in six zeros and drops the previous values, while the same size
                // keeps them.
                if (vec.Size != nSize)
                {
                    var newVec = new Vector(nSize, 0.0);
                    SetVectorParameter(doubleArrayParaDef.propertyName, newVec);
                }
            }

            var wrapper = ItemWrappers.FirstOrDefault(w => w.ParaDef == doubleArrayParaDef);
            if (wrapper == null)
            {
                wrapper = new ManualDataSheetItemWrapper(doubleArrayParaDef) { DefaultValue = defaultvalue, ConfigMode = configMode, ArraySize = nSize };
                ItemWrappers.Add(wrapper);
            }
            else
            {
                // An existing wrapper only gets its ArraySize refreshed; its DefaultValue and
                // ConfigMode stay as first created.
                wrapper.ArraySize = nSize;
            }
            
            return wrapper; 
        }

        public List<ManualDataSheetParameterCollection> Childs
        {
            get
            {
                if (childs == null)
                {
                    childs = new List<ManualDataSheetParameterCollection>();
                }
                return childs;
            }
        }

        /// <summary>
        /// Adds a child cloned from the first child as template, so it returns null when there are
        /// no children yet. Only text, floating-point and integer wrappers are copied, and they use
        /// the template's wrapper defaults rather than its current parameter values. An integer
        /// default is cast back from double, so 2.9 would become 2.
        /// </summary>
        public ManualDataSheetParameterCollection AddChild()
        {
            var template = Childs != null?Childs.FirstOrDefault():null;
            if(template!=null)
            {
                var childParaCollection = new ManualDataSheetParameterCollection();
                childParaCollection.Fixed = false;
                childParaCollection.Name = template.Name;
                foreach (var w in template.ItemWrappers)
                {
                    if (w.ParaDef.paramType == ParameterDefinition.ParameterType.TEXT)
                    {
                        childParaCollection.EnsureTextItemWrapper(w.ParaDef.propertyName, w.ParaDef.name, w.DefaultText, w.ConfigMode);
                    }
                    if (w.ParaDef.paramType == ParameterDefinition.ParameterType.FLOATING_POINT)
                    {
                        childParaCollection.EnsureDoubleItemWrapper(w.ParaDef.propertyName, w.ParaDef.name, w.ParaDef.unit, w.DefaultValue, w.ConfigMode);
                    }
                    if (w.ParaDef.paramType == ParameterDefinition.ParameterType.INTERGER)
                    {
                        childParaCollection.EnsureIntItemWrapper(w.ParaDef.propertyName, w.ParaDef.name, w.ParaDef.unit, (int)w.DefaultValue, w.ConfigMode);
                    }
                }
                Childs.Add(childParaCollection);
                return childParaCollection;
            }
            return null;
        }

        /// <summary>
        /// Returns false and changes nothing for a negative index or one past the end; for example,
        /// index 3 with three children fails.
        /// </summary>
        public bool RemoveChildAt(int idx)
        {
            if (Childs != null && idx >= 0 && Childs.Count > idx)
            {
                Childs.RemoveAt(idx);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Emits one DSParameterType per wrapper whose property name parses as a DataNameType
        /// member. When shouldVarifyItem is true, items failing VerifyItem are left out. Text is
        /// copied as a visibleString. Integer, enumeration and floating-point values are converted
        /// from SI into the unit given by SynchronAcMotorModel and written as real32 text.
        /// </summary>
        public virtual List<DSParameterType> GetDSParameterTypeList(bool shouldVarifyItem = true)
        {
            var parameterTypeList = new List<DSParameterType>();
            foreach (var itemWrapper in ItemWrappers)
            {
                var paraDef = itemWrapper.ParaDef;
                DataNameType tryParseResult;
                if (Enum.TryParse(paraDef.propertyName, out tryParseResult))
                {
                    // With verification off, every matching item passes; with it on, only a
                    // non-null result flagged valid passes.
                    var verification_passed = !shouldVarifyItem;
                    if (shouldVarifyItem)
                    {
                        var rlt = VerifyItem(itemWrapper);
                        verification_passed = rlt != null && rlt.IsValid;
                    }

                    if (verification_passed)
                    {
                        var parameterType = new DSParameterType();
                        parameterTypeList.Add(parameterType);
                        parameterType.Name = tryParseResult;
                        parameterType.Comment = new NameType(paraDef.name);
                        parameterType.Data = new ParameterTypeData();
                        var unitSiFraction = SynchronAcMotorModel.GetDefaultParameterUnit(tryParseResult);
                        // The unit is built from the SI numerator/denominator pair for this name,
                        // and the same pair is also written into the output so a reader can
                        // interpret the value.
                        var unit = UnitUtil.GetUnitFromNumDenom(unitSiFraction.Numerator, unitSiFraction.Denominator);
                        parameterType.Data.unitSiNumerator = unitSiFraction.Numerator;
                        parameterType.Data.unitSiDenominator = unitSiFraction.Denominator;

                        if (paraDef.paramType == ParameterDefinition.ParameterType.TEXT)
                        {
                            parameterType.Data.type = DataTypeType.visibleString;
                            parameterType.Data.Value = GetTextParameter(paraDef.propertyName);
                        }
                        else if (paraDef.paramType == ParameterDefinition.ParameterType.INTERGER
                            || paraDef.paramType == ParameterDefinition.ParameterType.ENUMERATION)
                        {
                            // Enumeration values are read through GetIntParameter, so their
                            // integer index is emitted as a number just like integers.
                            parameterType.Data.type = DataTypeType.real32;

                            var value = unit.ConvertFromSI(GetIntParameter(paraDef.propertyName));
                            // Invariant culture keeps the decimal separator a period, e.g. 0.5
                            // rather than 0,5, regardless of the machine's locale.
                            parameterType.Data.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (paraDef.paramType == ParameterDefinition.ParameterType.FLOATING_POINT)
                        {
                            parameterType.Data.type = DataTypeType.real32;

                            var value = unit.ConvertFromSI(GetParameter(paraDef.propertyName));
                            parameterType.Data.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
            return parameterTypeList;
        }

        /// <summary>
        /// 校验参数值是否合法
        /// </summary>
        public VerifyResult VerifyItem(ManualDataSheetItemWrapper itemWrapper)
        {
            // Starts valid; only a failed text, floating-point or integer check flips it. Vector
            // and enumeration parameters always come back valid with an empty message.
            var bInvalidValue = false;
            var strMsg = string.Empty;
            var paraDef = itemWrapper.ParaDef;
            if (paraDef.paramType != ParameterDefinition.ParameterType.FLOATING_POINT_VECTOR)
            {
                if (paraDef.paramType == ParameterDefinition.ParameterType.TEXT)
                {
                    bInvalidValue = string.IsNullOrEmpty(GetTextParameter(paraDef.propertyName));
                    if (bInvalidValue)
                    {
                        strMsg = Culture.Strings.Value_should_not_be_empty;
                    }
                }

                //Amplification factor N is allowed to be zero
                if (paraDef.paramType == ParameterDefinition.ParameterType.FLOATING_POINT)
                {
                    if (paraDef.propertyName != DataNameType.Amplification_factor_N.ToString())
                    {
                        // Comparing against double.Epsilon instead of 0 rejects zero and every
                        // negative value, while a small positive value such as 0.001 passes.
                        bInvalidValue = GetParameter(paraDef.propertyName) <= double.Epsilon;
                        if (bInvalidValue)
                        {
                            strMsg = Culture.Strings.Value_should_be_greater_than_0;
                        }
                    }
                }

                if (paraDef.paramType == ParameterDefinition.ParameterType.INTERGER)
                {
                    // Integers must be at least 1; 0 and negatives fail with the same localized
                    // message used for doubles.
                    bInvalidValue = GetIntParameter(paraDef.propertyName) <= 0;
                    if (bInvalidValue)
                    {
                        strMsg = Culture.Strings.Value_should_be_greater_than_0;
                    }
                }
            }

            var result = new VerifyResult()
            {
                IsValid = !bInvalidValue,
                ErrMessage = strMsg,
            };
            return result;
        }

        /// <summary>
        /// Same mapping as GetDSParameterTypeList, but for brake-resistance names and units, with
        /// no verification step. Enumeration parameters have no branch here, so their entry carries
        /// name, comment and unit but no type or value.
        /// </summary>
        public virtual List<BrakeResistanceParameterType> GetBrakeResistanceParameterTypeList()
        {
            var parameterTypeList = new List<BrakeResistanceParameterType>();
            foreach (var itemWrapper in ItemWrappers)
            {
                var paraDef = itemWrapper.ParaDef;
                BrakeResistanceDataNameType tryParseResult;
                if (Enum.TryParse(paraDef.propertyName, out tryParseResult))
                {
                    var parameterType = new BrakeResistanceParameterType();
                    parameterTypeList.Add(parameterType);
                    parameterType.Name = tryParseResult;
                    parameterType.Comment = new NameType(paraDef.name);
                    parameterType.Data = new DataType();
                    var unitSiFraction = BrakeResistanceModel.GetDefaultParameterUnit(tryParseResult);
                    var unit = UnitUtil.GetUnitFromNumDenom(unitSiFraction.Numerator, unitSiFraction.Denominator);
                    parameterType.Data.unitSiNumerator = unitSiFraction.Numerator;
                    // The Specified flags are true only for a nonzero numerator or denominator, so
                    // a zero part is marked as not specified rather than written as 0.
                    parameterType.Data.unitSiNumeratorSpecified = unitSiFraction.Numerator != default(uint);
                    parameterType.Data.unitSiDenominator = unitSiFraction.Denominator;
                    parameterType.Data.unitSiDenominatorSpecified = unitSiFraction.Denominator != default(uint);
                    if (paraDef.paramType == ParameterDefinition.ParameterType.TEXT)
                    {
                        parameterType.Data.type = DataTypeType.visibleString;
                        parameterType.Data.Value = GetTextParameter(paraDef.propertyName);
                    }
                    else if (paraDef.paramType == ParameterDefinition.ParameterType.INTERGER)
                    {
                        parameterType.Data.type = DataTypeType.real32;

                        var value = unit.ConvertFromSI(GetIntParameter(paraDef.propertyName));
                        parameterType.Data.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (paraDef.paramType == ParameterDefinition.ParameterType.FLOATING_POINT)
                    {
                        parameterType.Data.type = DataTypeType.real32;
                        var value = unit.ConvertFromSI(GetParameter(paraDef.propertyName));
                        parameterType.Data.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }
            return parameterTypeList;
        }

        /// <summary>
        /// Same mapping as the brake-resistance list, for feedback names; here enumeration values
        /// are exported through their integer index like integers. The unit lookup passes true as
        /// its second argument.
        /// </summary>
        public virtual List<FeedbackParameterType> GetFeedbackParameterTypeList()
        {
            var parameterTypeList = new List<FeedbackParameterType>();
            foreach (var itemWrapper in ItemWrappers)
            {
                var paraDef = itemWrapper.ParaDef;
                FeedbackDataNameType tryParseResult;
                if (Enum.TryParse(paraDef.propertyName, out tryParseResult))
                {
                    var parameterType = new FeedbackParameterType();
                    parameterTypeList.Add(parameterType);
                    parameterType.Name = tryParseResult;
                    parameterType.Comment = new NameType(paraDef.name);
                    parameterType.Data = new DataType();
                    var unitSiFraction = FeedbackModel.GetDefaultParameterUnit(tryParseResult,true);
                    var unit = UnitUtil.GetUnitFromNumDenom(unitSiFraction.Numerator, unitSiFraction.Denominator);
                    parameterType.Data.unitSiNumerator = unitSiFraction.Numerator;
                    parameterType.Data.unitSiNumeratorSpecified = unitSiFraction.Numerator != default(uint);
                    parameterType.Data.unitSiDenominator = unitSiFraction.Denominator;
                    parameterType.Data.unitSiDenominatorSpecified = unitSiFraction.Denominator != default(uint);
                    if (paraDef.paramType == ParameterDefinition.ParameterType.TEXT)
                    {
                        parameterType.Data.type = DataTypeType.visibleString;
                        parameterType.Data.Value = GetTextParameter(paraDef.propertyName);
                    }
                    else if (paraDef.paramType == ParameterDefinition.ParameterType.INTERGER
                        || paraDef.paramType == ParameterDefinition.ParameterType.ENUMERATION)
                    {
                        parameterType.Data.type = DataTypeType.real32;

                        var value = unit.ConvertFromSI(GetIntParameter(paraDef.propertyName));
                        parameterType.Data.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (paraDef.paramType == ParameterDefinition.ParameterType.FLOATING_POINT)
                    {
                        parameterType.Data.type = DataTypeType.real32;

                        var value = unit.ConvertFromSI(GetParameter(paraDef.propertyName));
                        parameterType.Data.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }
            return parameterTypeList;
        }

        /// <summary>
        /// Two collections are equal when their names match case-insensitively and they have the
        /// same count of parameters. Each parameter must also exist in the other by property name,
        /// with the same type and value. Item wrappers, children and Fixed are not compared, and
        /// enumeration values are not checked.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ManualDataSheetParameterCollection))
                return false;
            var dso = obj as ManualDataSheetParameterCollection;
            if (string.Compare(Name, dso.Name, true) != 0)
                return false;
            if (NrOfParameters != dso.NrOfParameters)
                return false;
            for (int i = 0; i < NrOfParameters; i++)
            {
                var pd = GetParameterDefinition((uint)i);
                // Lookup by property name rather than index makes the comparison independent of
                // the order in which parameters were added.
                var pdo = dso.GetParameterDefinition(pd.propertyName);

                if (pdo == null)
                    return false;
                if (pd.paramType != pdo.paramType)
                    return false;

                if (pd.paramType == ParameterDefinition.ParameterType.TEXT)
                {
                    // string.Compare without options is case-sensitive here, unlike the name check
                    // above.
                    if (string.Compare(GetTextParameter(pd.propertyName), dso.GetTextParameter(pd.propertyName)) != 0)
                        return false;
                }
                else if (pd.paramType == ParameterDefinition.ParameterType.INTERGER)
                {
                    if (GetIntParameter(pd.propertyName) != dso.GetIntParameter(pd.propertyName))
                        return false;
                }
                else if (pd.paramType == ParameterDefinition.ParameterType.FLOATING_POINT)
                {
                    // A tolerance of double.Epsilon amounts to exact equality for all but values
                    // near zero.
                    if (Math.Abs(GetParameter(pd.propertyName) - dso.GetParameter(pd.propertyName)) > double.Epsilon)
                        return false;
                }
                else if (pd.paramType == ParameterDefinition.ParameterType.FLOATING_POINT_VECTOR)
                {
                    // Vectors are compared with Vector's != operator, so the result depends on how
                    // that type defines inequality.
                    if (GetVectorParameter(pd.propertyName) != dso.GetVectorParameter(pd.propertyName))
                        return false;
                }
            }
            return true;
        }
    }

    public class LinkedNcCncMcItem
    {
        public TcSmTreeItem SmTreeItem { get; set; }
        public NcCncMcAxisType NcCncMcAxisType { get; set; }
        public string MCProject { get; set; }
    }
}
