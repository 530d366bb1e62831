/*
 * Maps data-sheet fields, named by values of T, to drive parameters addressed either by CoE index
 * and sub-index or by SoE IDN and sub-item path. A DataSheetMapping fixes its protocol at
 * construction. Its AddMappingItem overloads create an item only when the overload's addressing
 * style matches that protocol, and LookupMappingItem searches the items in the order they were
 * added. Each DataSheetMappingItem converts a database value to a parameter value with
 * GetParaValue and back with GetDataBaseValue, using either a scale factor or an expression. The
 * motor, brake, temperature-sensor and feedback subclasses record the channel, the parameter set
 * or the interface details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.FcnParse;
using CalreTra.TcDriveBase;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerLib
{
    public class MotorDataSheetMapping : DataSheetMapping<CalreTra.TcDriveBase.DataNameType>
    {
        /// <summary>
        /// The base constructor already records DataSheetType.Motor as the source; nChn and nBlock
        /// default to 0 and are stored as Channel and Paraset.
        /// </summary>
        public MotorDataSheetMapping(EcProtocolType protocalType,ConstrTypeType constrType, int nChn=0, int nBlock=0) : base(protocalType,DataSheetType.Motor)
        {
            MotorConstructType = constrType;
            DataSheetSource = DataSheetType.Motor;
            Channel = nChn;
            Paraset = nBlock;
        }

        public ConstrTypeType MotorConstructType
        { get; private set; }

        /// <summary>
        /// drive channel index
        /// </summary>
        public int	Channel
        { get; private set; }

        public int	Paraset
        { get; private set; }

        /// <summary>The SoE motor type parameter, which holds the motor's electric type.</summary>
        public DataSheetMappingItem<DataNameType> AddMappingItem(string idnStr)
        {
            // Single-argument SoE form: the IDN string becomes the index, with a null sub-item
            // path and the data name fixed to ElecType; under a CoE protocol it adds nothing and
            // returns null.
            return AddMappingItem(idnStr, null, DataNameType.ElecType);
        }
    }

    public class MotorBrakeDataSheetMapping : DataSheetMapping<CalreTra.TcDriveBase.DataNameType>
    {
        public MotorBrakeDataSheetMapping(EcProtocolType protocalType, int nChn, int nBlock=0) : base(protocalType, DataSheetType.MotorBrake)
        {
            Channel = nChn;
            Paraset = nBlock;
        }

        /// <summary>
        /// drive channel index
        /// </summary>
        public int Channel
        { get; private set; }

        public int Paraset
        { get; private set; }
    }
    
    public class MotorTemeratureSensorDataSheetMapping : DataSheetMapping<CalreTra.TcDriveBase.DataNameType>
    {
        public MotorTemeratureSensorDataSheetMapping(EcProtocolType protocalType,int nChn , int nBlock=0) : base(protocalType, DataSheetType.MotorTemperatureSensor)
        {
            Channel = nChn;
            Paraset = nBlock;
        }


        /// <summary>
        /// drive channel index
        /// </summary>
        public int Channel
        { get; private set; }

        public int Paraset
        { get; private set; }
    }


    public class FeedbackDataSheetMapping : DataSheetMapping< CalreTra.TcDriveBase.FeedbackDataNameType>
    {
        /// <summary>
        /// Unlike the motor mappings, all properties here have public setters, so the interfaces,
        /// use, rotary flag and channel can be changed after construction.
        /// </summary>
        public FeedbackDataSheetMapping(EcProtocolType protocalType, AbsolutePositionInterfaceType absInterface, RelativePositionInterfaceType relativInterface, FeedbackTypeFeedbackUse feedbackUse,bool isRotary, int nChn=0) : base(protocalType, DataSheetType.Feedback)
        {
            AbsoluteInterface = absInterface;
            RelativeInterface = relativInterface;
            FeedbackUse = feedbackUse;
            IsRotary = isRotary;
            Channel = nChn;
        }

        public AbsolutePositionInterfaceType AbsoluteInterface
        { get; set; }

        public RelativePositionInterfaceType RelativeInterface
        { get; set; }


        public FeedbackTypeFeedbackUse FeedbackUse
        { get; set; }

        public bool IsRotary
        { get; set; }

        /// <summary>
        /// drive channel index
        /// </summary>
        public int Channel
        { get; set; }
    }

    public class BrakeResistorDataSheetMapping : DataSheetMapping< CalreTra.TcDriveBase.BrakeResistanceDataNameType>
    {
        public BrakeResistorDataSheetMapping(EcProtocolType protocalType) : base(protocalType, DataSheetType.BrakeResistor)
        {

        }
    }

    /// <summary>
    /// T must be a struct implementing IConvertible; each subclass passes its own data-name type,
    /// and items store a T to say which data-sheet field they carry.
    /// </summary>
    public class DataSheetMapping<T> where T:struct,IConvertible
    {

        public DataSheetMapping(EcProtocolType protocalType, DataSheetType dataSheetType)
        {

            ProtocalType = protocalType;
            DataSheetSource = dataSheetType;

            Items = new List<DataSheetMappingItem<T>>();
        }


        public DataSheetType DataSheetSource
        { get; set; }

        public List<DataSheetMappingItem<T>> Items
        { get; private set; }

        public EcProtocolType ProtocalType
        { get; private set; }

        public virtual DataSheetMappingItem<T> AddMappingItem(int nIndex, int nSubIndex, T dataname, double dFactor = 1.0)
        {
            // A protocol counts as CoE when its numeric value runs from CoE_DS402 up to 99. The
            // item constructor uses the same range test to create its ParaRef, so the cast to
            // CoEMappingParaRef below matches the type the item created.
            if (((int)ProtocalType >= (int)EcProtocolType.CoE_DS402) && ((int)ProtocalType < 100))
            {
                DataSheetMappingItem<T> item = new DataSheetMappingItem<T>(ProtocalType);

                CoEMappingParaRef   paraRef = (CoEMappingParaRef)item.ParaRef;
                paraRef.Index = nIndex;
                paraRef.SubIndex = nSubIndex;

                item.DataName = dataname;
                item.Factor = dFactor;
                Items.Add(item);
                return item;
            }
            // On a protocol mismatch nothing is added and null is returned, so callers must check
            // the result before setting Expr or BackExpr on it.
            return null;
        }
        public virtual DataSheetMappingItem<T> AddMappingItem(string idnStr,string subItemPath, T dataname, double dFactor = 1.0)
        {
            if (ProtocalType == EcProtocolType.SoE)
            {
                DataSheetMappingItem<T> item = new DataSheetMappingItem<T>(ProtocalType);

                SoEMappingParaRef paraRef = (SoEMappingParaRef)item.ParaRef;
                // The IDN string is converted by SoE.GetIDNfromStr and stored as Index, which is
                // the integer that LookupMappingItem(int, string) compares against.
                paraRef.Index = SoE.GetIDNfromStr(idnStr);
                paraRef.SubItemPath = subItemPath;

                item.DataName = dataname;
                item.Factor = dFactor;
                // There is no duplicate check: adding the same address twice appends a second
                // item, and lookups return whichever was added first.
                Items.Add(item);
                return item;
            }
            return null;
        }

        public virtual DataSheetMappingItem<T> AddMappingItem(int nIndex, int nSubIndex, T dataname,int nTable,int  iElement, double dFactor = 1.0)
        {
            if (((int)ProtocalType >= (int)EcProtocolType.CoE_DS402) && ((int)ProtocalType < 100))
            {
                DataSheetMappingItem<T> item = new DataSheetMappingItem<T>(ProtocalType);

                CoEMappingParaRef paraRef = (CoEMappingParaRef)item.ParaRef;
                paraRef.Index = nIndex;
                paraRef.SubIndex = nSubIndex;

                item.DataName = dataname;
                item.Factor = dFactor;
                // TableId and ElementId are set only by these longer overloads; items from the
                // shorter overloads keep them null.
                item.TableId = nTable;
                item.ElementId = iElement;
                Items.Add(item);
                return item;
            }
            return null;
        }
        public virtual DataSheetMappingItem<T> AddMappingItem(string idnStr, string subItemPath, T dataname, int nTable, int iElement, double dFactor = 1.0)
        {
            if (ProtocalType == EcProtocolType.SoE)
            {
                DataSheetMappingItem<T> item = new DataSheetMappingItem<T>(ProtocalType);

                SoEMappingParaRef paraRef = (SoEMappingParaRef)item.ParaRef;
                paraRef.Index = SoE.GetIDNfromStr(idnStr);
                paraRef.SubItemPath = subItemPath;

                item.DataName = dataname;
                item.Factor = dFactor;
                item.TableId = nTable;
                item.ElementId = iElement;
                Items.Add(item);
                return item;
            }
            return null;
        }

        public virtual DataSheetMappingItem<T> LookupMappingItem(int nIndex, int nSubIndex)
        {
            if (((int)ProtocalType >= (int)EcProtocolType.CoE_DS402) && ((int)ProtocalType < 100))
            {
                // FirstOrDefault returns the earliest-added item whose index and sub-index both
                // match, or null when none does; items with another ParaRef type never match.
                return Items.FirstOrDefault(m =>
                {
                    if (m.ParaRef is CoEMappingParaRef)
                    {
                        CoEMappingParaRef mpR = (m.ParaRef as CoEMappingParaRef);
                        return mpR.Index == nIndex && mpR.SubIndex == nSubIndex;
                    }
                    return false;
                }
                );
            }
            return null;
        }

        public virtual DataSheetMappingItem<T> LookupMappingItem(int nIndex, string subItemPath)
        {
            if (ProtocalType == EcProtocolType.SoE)
            {
                return Items.FirstOrDefault(m =>
                {
                    if (m.ParaRef is SoEMappingParaRef)
                    {
                        SoEMappingParaRef mpR = (m.ParaRef as SoEMappingParaRef);

                        // A null or empty subItemPath matches on index alone, so with several
                        // sub-items under one IDN the first one added wins; otherwise the path
                        // must be exactly equal.
                        if (string.IsNullOrEmpty(subItemPath))
                        {
                            return mpR.Index == nIndex;

                        }else
                        {
                            return mpR.Index == nIndex && mpR.SubItemPath == subItemPath;
                        }

                    }
                    return false;
                }
                );
            }
            return null;
        }

    }

    public class DataSheetMappingItem<T> where T:struct,IConvertible
    {
        public DataSheetMappingItem(EcProtocolType protocalType)
        {
            ProtocalType = protocalType;
            // Factor starts at 1, which both conversion methods treat as no scaling.
            Factor = 1.0;
            // The ParaRef type is chosen from the protocol; for a protocol that is outside the CoE
            // range and is not SoE, ParaRef stays null.
            if (((int)ProtocalType >= (int)EcProtocolType.CoE_DS402) && ((int)ProtocalType < 100))
            {
                ParaRef = new CoEMappingParaRef();
            }
            else if (protocalType == EcProtocolType.SoE)
            {
                ParaRef = new SoEMappingParaRef();
            }
        }

        /// <summary>
        /// Fixed variable names: Expr refers to the database value as d, and BackExpr refers to the
        /// parameter value as p.
        /// </summary>
        string paraVariable = "p";
        string databaseVariable = "d";

        public EcProtocolType ProtocalType
        { get; private set; }


        public IMappingParaRef ParaRef
        { get; set; }

        /// <summary>
        /// Parameter application value variable in expression
        /// </summary>
        public string ParaVariable
        {
            get { return paraVariable; }
        }

        public T DataName
        {
            get;set;
        }


        /// <summary>
        /// Database object raw value variable in expression
        /// </summary>
        public string DatabaseVariable
        {
            get { return databaseVariable; }
        }

        /// <summary>
        /// For application display purpose, specified parameter values require a table enum id so it can display as a combobox
        /// </summary>
        public Nullable<int> TableId
        { get; set; }

        /// <summary>
        ///  For application display purpose, specified parameter values require a element id in the ConfigDataSetPropList.xml
        /// </summary>
        public Nullable<int> ElementId
        { get; set; }

        public double Factor
        { get; set; }

        public string Expr
        { get; set; }

        public	string	BackExpr
        { get; set; }

        public Nullable<double> GetParaValue(Nullable<double> databaseValue)
        {
            try
            {
                // A null database value skips all work and falls through to return null.
                if (databaseValue.HasValue)
        {
                    Nullable<double>	dValue	=	databaseValue;

                    // Scaling applies only when Factor is neither 1 nor 0, because double.Epsilon
                    // is the smallest positive double, which makes these exact inequality tests; a
                    // Factor of 0 is treated as no scaling. With Factor 0.001, a database value of
                    // 2500 becomes 2.5.
                    if (Math.Abs(Factor - 1) > double.Epsilon && Math.Abs(Factor) > double.Epsilon)
            {
                        dValue	=	databaseValue * Factor;
                    }

            if (!string.IsNullOrEmpty(Expr))
            {
                        // When Expr is set, its result replaces the scaled value, and it is
                        // evaluated on the raw database value bound to d, so Factor has no effect
                        // on the returned value.
                        ParseNode	desNd	=	ParseNode.Parse(Expr, new	List<string>{databaseVariable}, System.Globalization.CultureInfo.InvariantCulture, true);

                        dValue	=	desNd.Evaluate(new Dictionary<string, double>{{databaseVariable, databaseValue.Value}});
            }
                    return	dValue;
            }
            }
            catch (Exception)
            {
            }
            // Any exception from parsing or evaluating is caught and turned into null, the same
            // result as a null input.
            return null;
        }

        /// <summary>
        /// Inverse of GetParaValue: 2.5 with Factor 0.001 gives 2500. A non-empty BackExpr replaces
        /// that result with its own value, evaluated on the raw parameter value bound to p.
        /// </summary>
        public Nullable<double> GetDataBaseValue(double paraValue)
        {
            try
            {
                Nullable<double>	dbValue	=	paraValue;

                if (Math.Abs(Factor-1) > double.Epsilon && Math.Abs(Factor) > double.Epsilon)
            {
                    dbValue	=	paraValue / Factor;
                }

                if (!string.IsNullOrEmpty(BackExpr))
                {
	                ParseNode	desNd	=	ParseNode.Parse(BackExpr, new	List<string>{paraVariable}, System.Globalization.CultureInfo.InvariantCulture, true);

	                dbValue	=	desNd.Evaluate(new Dictionary<string, double>{{paraVariable, paraValue}});
                }
                return	dbValue;
            }
            catch (Exception)
            {
            }
            // Failures here also give null rather than an exception.
            return null;
        }
    }
}
