/*
 * Builds motor addendum models from a datasheet and answers motor lookups over them. GetModels
 * first reads the flange, bearing, shaft material and flange screwing parameter sets into
 * name-keyed dictionaries held on the instance. It then turns each motor addendum into a model,
 * returns those models in a list and registers each with BaseMotorTypeGroup, which the tree
 * properties read back. The lookup methods filter the base class's ModelList, and static helpers
 * turn models into article objects of a requested interface. The four dictionaries stay empty
 * until GetModels has run, and they keep their entries across later calls.
 */
using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CalreTra.TcDriveBase.Helper
{
    public class MotorAddendaPoolExtra : PoolExtra<MotorAddendaPoolExtra, MotorAddDataModel, MotorAddendaDataSheet, MotorAddendaPool, MotorAddendumParameterType>
    {
        /// <summary>
        /// Parameter sets are read before any motor, because each motor's flange type is checked
        /// against the flange names collected here. If Parametersets or one of its arrays is null,
        /// the `is` test fails and that block is skipped, leaving its name list empty.
        /// </summary>
        protected override List<MotorAddDataModel> GetModels(MotorAddendaDataSheet ds)
        {
            //-------------------------------------------------------------------
            // Read parametersets ------------------------ Begin
            List<string> flangeNameList = new List<string>();
            if (ds.Parametersets is MotorAddendaDataSheetParametersets && ds.Parametersets.FlangeParameterset is FlangeParametersetType[])
            {
                FlangeParametersetType[] flList = ds.Parametersets.FlangeParameterset;
                // The first model stored under a flange name wins, across all datasheets this
                // instance reads. A later set with the same name that compares unequal under !=
                // only produces a debug message and is not stored.
                foreach (var fi in flList)
                {
                    MotorFlangeModel fm = null;
                    MotorFlangeModel m = MotorFlangeModel.CreateMotorFlange(fi);
                    flangeNameList.Add(fi.FlangeType);
                    // TryGetValue sets fm only on a hit. On a miss, m is added, so a name already
                    // in the dictionary never reaches Add and cannot throw a duplicate-key
                    // exception.
                    if (this.flangeModelDict.TryGetValue(fi.FlangeType, out fm))
                    {
                        if (fm != m)
                        {
                            System.Diagnostics.Debug.WriteLine("Attention FlangeName: " + fi.FlangeType);
                        }
                    }
                    else
                    {
                        this.flangeModelDict.Add(fi.FlangeType, m);
                    }
                }
            }

            List<string> bearingNameList = new List<string>();
            if (ds.Parametersets is MotorAddendaDataSheetParametersets && ds.Parametersets.BearingParameterset is BearingParametersetType[])
            {
                BearingParametersetType[] bearingList = ds.Parametersets.BearingParameterset;
                // Handled the same way as flanges, keyed by BearingType.
                foreach (var bi in bearingList)
                {
                    BearingModel bm = null;
                    BearingModel m = BearingModel.CreateBearingModel(bi);
                    bearingNameList.Add(bi.BearingType);
                    if (this.bearingDict.TryGetValue(bi.BearingType, out bm))
                    {
                        if (bm != m)
                        {
                            System.Diagnostics.Debug.WriteLine("Attention BearingName: " + bi.BearingType);
                        }
                    }
                    else
                    {
                        this.bearingDict.Add(bi.BearingType, m);
                    }
                }
            }

            List<string> shaftMatList = new List<string>();
            if (ds.Parametersets is MotorAddendaDataSheetParametersets && ds.Parametersets.ShaftMaterialParameterset is ShaftMaterialParametersetType[])
            {
                ShaftMaterialParametersetType[] shaftMatSetList = ds.Parametersets.ShaftMaterialParameterset;
                // Handled the same way as flanges, keyed by ShaftMaterial.
                foreach (var si in shaftMatSetList)
                {
                    ShaftMaterialModel sm = null;
                    ShaftMaterialModel m = ShaftMaterialModel.CreateModel(si);
                    shaftMatList.Add(si.ShaftMaterial);
                    if (this.shaftMaterialDict.TryGetValue(si.ShaftMaterial, out sm))
                    {
                        if (sm != m)
                        {
                            System.Diagnostics.Debug.WriteLine("Attention ShaftMaterial: " + si.ShaftMaterial);
                        }
                    }
                    else
                    {
                        this.shaftMaterialDict.Add(si.ShaftMaterial, m);
                    }
                }
            }

            List<string> flangeScrewingNameList = new List<string>();
            if (ds.Parametersets is MotorAddendaDataSheetParametersets && ds.Parametersets.FlangeScrewingParameterset is FlangeScrewingParametersetType[])
            {
                FlangeScrewingParametersetType[] flangeScrewingSetList = ds.Parametersets.FlangeScrewingParameterset;
                // Unlike the other three sets, this one is keyed by the Name of the created model
                // rather than by a field of the raw parameter set, so the model is built before
                // the key is known.
                foreach (var si in flangeScrewingSetList)
                {
                    FlangeScrewingModel fsm = null;
                    FlangeScrewingModel m = FlangeScrewingModel.CreateModel(si);
                    flangeScrewingNameList.Add(m.Name);
                    if (this.flangeScrewingDict.TryGetValue(m.Name, out fsm))
                    {
                        if (fsm != m)
                        {
                            System.Diagnostics.Debug.WriteLine("Attention FlangeScrewingName: " + m.Name);
                        }
                    }
                    else
                    {
                        this.flangeScrewingDict.Add(m.Name, m);
                    }
                }
            }

            // Read parametersets ------------------------ End
            //-------------------------------------------------------------------
            // Read DATASHEET ------------------------ Begin
            List<MotorAddDataModel> modelList = new List<MotorAddDataModel>();
            // If MotorAddenda is null, the returned list is empty and no motor is registered.
            if (ds.MotorAddenda is MotorAddendumType[])
            {
                int badMotors = 0;
                MotorAddendumType[] maList = ds.MotorAddenda;
                foreach (var ma in maList)
                {
                    MotorAddDataModel maModel;
                    // An unknown flange type is only reported in debug output. The motor is still
                    // created and kept, and an empty or null flange type is not checked.
                    if (String.IsNullOrEmpty(ma.FlangeType) == false)
                    {
                        if (flangeNameList.Contains(ma.FlangeType) == false)
                        {
                            System.Diagnostics.Debug.WriteLine("Attention not existing flangetype: " + ma.FlangeType);
                        }
                    }

                    // Each model gets the vendor display name from the datasheet. ds.Vendor, its
                    // DisplayName and their Value are dereferenced for every motor without a null
                    // check.
                    maModel = MotorAddDataModel.CreateMotorAddData(ma, ds.Vendor.DisplayName.Value);
                    // A null model counts as unreadable. It is left out of both the returned list
                    // and the motor type groups, so the tree properties below never see it.
                    if (maModel != null)
                    {
                        modelList.Add(maModel);
                        BaseMotorTypeGroup.AddMotor(maModel);
                    }
                    else
                    {
                        badMotors++;
                    }
                }
                if (badMotors > 0)
                {
                    StringBuilder sb = new StringBuilder("There were unreadable motors");
                    if (ds.MotorAddenda is MotorAddendumType[] && ds.MotorAddenda.FirstOrDefault() is MotorAddendumType)
                    {
                        sb.Append(" in the datasheet beginning with motor " + ds.MotorAddenda.FirstOrDefault().OrderCode);
                    }
                }
            }

            // Read DATASHEET ------------------------ End
            return modelList;
        }
        /// <summary>
        /// These dictionaries are instance state, filled only by GetModels and exposed read-only
        /// through the properties below.
        /// </summary>
        private Dictionary<string, MotorFlangeModel> flangeModelDict = new Dictionary<string, MotorFlangeModel>();
        private Dictionary<string, BearingModel> bearingDict = new Dictionary<string, BearingModel>();
        private Dictionary<string, ShaftMaterialModel> shaftMaterialDict = new Dictionary<string, ShaftMaterialModel>();
        private Dictionary<string, FlangeScrewingModel> flangeScrewingDict = new Dictionary<string, FlangeScrewingModel>();

        /// <summary>
        /// The base class is given the shared MotorAddendaPool singleton as its pool.
        /// </summary>
        protected override MotorAddendaPool BasePool { get { return MotorAddendaPool.Instance; } }

        public IReadOnlyDictionary<string, MotorFlangeModel> FlangeModelDict { get { return flangeModelDict; } }
        public IReadOnlyDictionary<string, BearingModel> BearingDict { get { return bearingDict; } }
        public IReadOnlyDictionary<string, ShaftMaterialModel> ShaftMaterialDict { get { return shaftMaterialDict; } }
        public IReadOnlyDictionary<string, FlangeScrewingModel> FlangeScrewingDict { get { return flangeScrewingDict; } }
        /// <summary>
        /// Each tree property asks BaseMotorTypeGroup for the group of one motor type. So a tree
        /// only contains motors that GetModels, or other code calling AddMotor, has registered.
        /// </summary>
        public TreeSortedSet<string> RotaryPmsmVendorSeriesSizeTree
        {
            get
            {
                return BaseMotorTypeGroup.GetMotorGroup(MotorTypeDefinition.RotaryPmsm).VendorSeriesSizeTree;
            }
        }
        public TreeSortedSet<string> RotaryPmsmDriveIncludedVendorSeriesSizeTree
        {
            get
            {
                return BaseMotorTypeGroup.GetMotorGroup(MotorTypeDefinition.RotaryPmsmDriveIncluded).VendorSeriesSizeTree;
            }
        }

        public TreeSortedSet<string> LinearPmsmVendorSeriesSizeTree
        {
            get { return BaseMotorTypeGroup.GetMotorGroup(MotorTypeDefinition.LinearPmsm).VendorSeriesSizeTree; }
        }

        public TreeSortedSet<string> LinearPmsmActuatorVendorSeriesSizeTree
        {
            get { return BaseMotorTypeGroup.GetMotorGroup(MotorTypeDefinition.LinearPmsmMotorcoil).VendorSeriesSizeTree; }
        }

        /// <summary>
        /// Translatory motors come from a dedicated group property, not from a GetMotorGroup call.
        /// </summary>
        public TreeSortedSet<string> TranslatoryMotorVendorSeriesSizeTree
        {
            get { return BaseMotorTypeGroup.TranslatoryMotorGroup.VendorSeriesSizeTree; }
        }

        public TreeSortedSet<string> RotaryStepperVendorSeriesSizeTree
        {
            get
            {
                return BaseMotorTypeGroup.GetMotorGroup(MotorTypeDefinition.RotaryStepper).VendorSeriesSizeTree;
            }
        }

        /// <summary>
        /// The search key keeps the first six characters, then "-x", the character at index 8,
        /// "xx-" and everything from index 12 on. For example, a 20-character code gives 6 + 2 + 1
        /// + 3 + 8 = 20 characters. The code must be at least 12 characters long, or Substring
        /// throws; a null code throws as well.
        /// </summary>
        public MotorAddDataModel LookupMotorFromDefinedOrderCode(string orderCode)
        {
            //@"X-10105000-Ar1B-CP1-XXXX-000"
            string orderCodeSearch = orderCode.Substring(0, 6) + "-x" + orderCode[8] + "xx-" + orderCode.Substring(12);
            return LookupFromOrderCode(orderCodeSearch);
        }
        /// <summary>
        /// Returns every rotary PMSM model that passes the deprecation check and accepts all the
        /// given options. The DC link voltage is handed to IsPossibleMotor as its SI value, and an
        /// empty list means no model matched.
        /// </summary>
        public List<RotaryPmsmAddDataModel> LookupPmsmRotMotor(Boolean withBrake, Boolean fanallowed, FeedbackDict.FeedbackEnum allowedFeedback, PrivalixMotorShaft shaftOption, HygienicDesignEnum hygienicDesignNeeded, MDDouble dcLinkVoltage, Boolean force400Vfor48V = false)
        {
            List<RotaryPmsmAddDataModel> result = new List<RotaryPmsmAddDataModel>();
            foreach (MotorAddDataModel model in this.ModelList)
            {
                if (IsNotDeprecated(model)) // USE Deprecated OrderCodes only on new projects
                {
                    if (model is RotaryPmsmAddDataModel)
                    {
                        RotaryPmsmAddDataModel rotPmsm = model as RotaryPmsmAddDataModel;
                        if (rotPmsm.IsPossibleMotor(withBrake, fanallowed, allowedFeedback, shaftOption, hygienicDesignNeeded, dcLinkVoltage.ValueInSI, force400Vfor48V))
                        {
                            result.Add(rotPmsm);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Like the overload above, but each model must also pass CheckVendor with the vendor,
        /// series and size lists before its type and options are checked.
        /// </summary>
        public List<RotaryPmsmAddDataModel> LookupPmsmRotMotor(Boolean withBrake, Boolean fanallowed, FeedbackDict.FeedbackEnum allowedFeedback, PrivalixMotorShaft shaftOption, HygienicDesignEnum hygienicDesignNeeded, MDDouble dcLinkVoltage, List<string> vendor, List<string> series, List<string> size, Boolean force400Vfor48V = false)
        {
            List<RotaryPmsmAddDataModel> result = new List<RotaryPmsmAddDataModel>();
            foreach (MotorAddDataModel model in this.ModelList)
            {
                if (IsNotDeprecated(model)) // USE Deprecated OrderCodes only on new projects
                {
                    if (model.CheckVendor(vendor, series, size))
                    {
                        if (model is RotaryPmsmAddDataModel)
                        {
                            RotaryPmsmAddDataModel rotPmsm = model as RotaryPmsmAddDataModel;
                            if (rotPmsm.IsPossibleMotor(withBrake, fanallowed, allowedFeedback, shaftOption, hygienicDesignNeeded, dcLinkVoltage.ValueInSI, force400Vfor48V))
                            {
                                result.Add(rotPmsm);
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// This lookup has no IsNotDeprecated check, so deprecated stepper models can be returned.
        /// Only models of type RotaryStepperAddDataModel that pass CheckVendor are kept.
        /// </summary>
        public List<RotaryStepperAddDataModel> LookupStepperMotor(List<string> vendor, List<string> series, List<string> size)
        {
            List<RotaryStepperAddDataModel> result = new List<RotaryStepperAddDataModel>();
            foreach (MotorAddDataModel model in this.ModelList)
            {
                if (model is RotaryStepperAddDataModel)
                {
                    if (model.CheckVendor(vendor, series, size))
                    {
                        result.Add(model as RotaryStepperAddDataModel);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Both ConvertToMotorAddDataList overloads defer to ConvertToMotorTypeList with
        /// IMotorAddData as the target type.
        /// </summary>
        public static List<IMotorAddData> ConvertToMotorAddDataList(IList<MotorAddDataModel> list)
        {
            return ConvertToMotorTypeList<IMotorAddData>(list);
        }

        public static List<IMotorAddData> ConvertToMotorAddDataList(IList<IArticleModel> list)
        {
            return ConvertToMotorTypeList<IMotorAddData>(list);
        }

        /// <summary>
        /// Creates an article for each model in list order and keeps only the articles that are of
        /// type TYPE. Any other article is dropped without notice, so the result can be shorter
        /// than the input, and an empty input gives an empty list.
        /// </summary>
        public static List<TYPE> ConvertToMotorTypeList<TYPE>(IList<MotorAddDataModel> list)
           where TYPE : IMotorAddData
        {
            List<TYPE> resultList = new List<TYPE>();
            foreach (MotorAddDataModel model in list)
            {
                IArticle createdArticle = model.CreateArticle();

                if (createdArticle is TYPE)
                {
                    resultList.Add((TYPE)createdArticle);
                }
            }
            return resultList;
        }

        /// <summary>
        /// The same filtering as the overload above, for any IArticleModel. This lets callers pass
        /// mixed article lists in which non-motor entries are filtered out.
        /// </summary>
        public static List<TYPE> ConvertToMotorTypeList<TYPE>(IList<IArticleModel> list)
           where TYPE : IMotorAddData
        {
            List<TYPE> resultList = new List<TYPE>();
            foreach (IArticleModel model in list)
            {
                IArticle createdArticle = model.CreateArticle();

                if (createdArticle is TYPE)
                {
                    resultList.Add((TYPE)createdArticle);
                }
            }
            return resultList;
        }
    }
}
