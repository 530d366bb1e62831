using System;
using Privalix.TcDriveCommon.Helper;
using System.Collections.Generic;
using System.Linq;
using CalreTra.TcDriveBase.Models;

namespace CalreTra.TcDriveBase.Helper
{
    /// <summary>
    /// Pool of gearbox models built from gearbox data sheets, plus the lookup trees, flange
    /// dictionary and combined design and output flags gathered while loading.
    /// </summary>
    public class GearboxPoolExtra : PoolExtra<GearboxPoolExtra, GearboxModel, GearboxesDataSheet, GearboxPool, GearboxParameterType>
    {
        /// <summary>
        /// Gets the models.
        /// </summary>
        /// <param name="ds">The ds.</param>
        /// <returns></returns>
        protected override List<GearboxModel> GetModels(GearboxesDataSheet ds)
        {
            // Collects every flange type seen in this sheet; nothing else reads it here.
            HashSet<string> flangeTypes = new HashSet<string>();
            if (ds.Parametersets != null && ds.Parametersets.DriveSideFlangeParameterset != null)
            {
                foreach (DriveSideFlangeParametersetType dsfPar in ds.Parametersets.DriveSideFlangeParameterset)
                {
                    GearboxFlangeModel flangeModel;
                    // we dont need exception handling here, because it is checked when database is 
                    // imported.
                    GearboxFlangeModel gmtmp = GearboxFlangeModel.CreateGearboxFlangeModel(dsfPar);
                    flangeTypes.Add(dsfPar.FlangeType);
                    // The first flange model stored for a flange type wins, so a later parameter
                    // set with the same type never replaces it, even when its values differ.
                    if (flangeModelDict.TryGetValue(dsfPar.FlangeType, out flangeModel))
                    {
                        // if the flange Types are equal then the values should also be equal
                        if (flangeModel != gmtmp)
                        {
                        }
                    }
                    else
                    {
                        // The dictionary is shared across all sheets loaded into this pool, so a
                        // flange type from one sheet is also resolved for gearboxes of later
                        // sheets.
                        flangeModelDict.Add(dsfPar.FlangeType, gmtmp);
                    }
                }
            }


            List<GearboxModel> newList = new List<GearboxModel>();
            if (ds.Gearboxes != null)
            {
                // Without parameter sets no gearbox can be built, so a sheet that has gearboxes
                // but no parameter sets contributes nothing.
                if (ds.Parametersets == null)
                    return newList;

                foreach (GearboxType d in ds.Gearboxes)
                {
                    // Flanges are looked up in the dictionary filled above, so the flange loop has
                    // to run before any gearbox is created.
                    GearboxModel gm = GearboxModel.CreateGearbox(d, 
                        ds.Vendor.DisplayName.Value, 
                        ds.Parametersets.MechanicalGearboxParameterset, 
                        FlangeModelDict);
                    // A null model means the gearbox could not be built; it is skipped and leaves
                    // no trace in the trees or the flags.
                    if (gm != null)
                    {
                        newList.Add(gm);
                        // The flags only accumulate with OR, so they grow as sheets load and never
                        // shrink.
                        AvailableDesignType|= gm.DesignType;
                        AvailableOutputGeometry|= gm.OutputGeometry;
                        // create trees
                        vendorTree.InsertInheritanceList(new List<string> { ds.Vendor.DisplayName.Value, gm.SeriesType, gm.SizeType });
                        // Stages Gear ratio tree
                        string stages = gm.NrOfGearStages.ToString("F0", System.Globalization.CultureInfo.InvariantCulture);
                        // Ratios are rounded to whole numbers with "F0", so 4.5 and 5.4 both
                        // become "5" in the tree and in the ratio filter.
                        string ratio = gm.GearRatio.ValueInSI.ToString("F0", System.Globalization.CultureInfo.InvariantCulture);
                        // Keys are built with the invariant culture here, but the lookup below
                        // formats without a culture; the two strings must match for the stage and
                        // ratio filters to hit.
                        stagesTree.InsertInheritanceList(new List<string> { stages, ratio });
                    }
                }
            }
            return newList;
        }

        /// <summary>
        /// Gets the base pool.
        /// </summary>
        /// <value>
        /// The base pool.
        /// </value>
        protected override GearboxPool BasePool => GearboxPool.Instance;

        /// <summary>
        /// Gets the flange model dictionary.
        /// </summary>
        /// <value>
        /// The flange model dictionary.
        /// </value>
        public IReadOnlyDictionary<string, GearboxFlangeModel> FlangeModelDict => flangeModelDict;

        /// <summary>
        /// The flange model dictionary
        /// </summary>
        private Dictionary<string, GearboxFlangeModel> flangeModelDict = new Dictionary<string, GearboxFlangeModel>();

        /// <summary>
        /// The vendor series size tree
        /// </summary>
        private Privalix.TcDriveCommon.Collections.TreeSortedSet<string> vendorTree = new Privalix.TcDriveCommon.Collections.TreeSortedSet<string>("FOO");

        /// <summary>
        /// The vendor series size tree
        /// </summary>
        public Privalix.TcDriveCommon.Collections.TreeSortedSet<string> VendorSeriesSizeTree => vendorTree;

        /// <summary>
        /// The stages ratio tree
        /// </summary>
        private Privalix.TcDriveCommon.Collections.TreeSortedSet<string> stagesTree = new Privalix.TcDriveCommon.Collections.TreeSortedSet<string>("FOO");

        /// <summary>
        /// The stages ratio tree
        /// </summary>
        public Privalix.TcDriveCommon.Collections.TreeSortedSet<string> StagesRatioTree => stagesTree;

        /// <summary>
        /// The combined design types of all gearboxes loaded into the pool.
        /// </summary>
        public GearboxDesignType AvailableDesignType { get; private set; } = GearboxDesignType.FromValue(0);

        /// <summary>
        /// The combined output geometries of all gearboxes loaded into the pool.
        /// </summary>
        public GearboxOutputGeometry AvailableOutputGeometry { get; private set; } = GearboxOutputGeometry.FromValue(0);

        /// <summary>
        /// Lookups the gearbox.
        /// </summary>
        /// <param name="vendor">The vendor.</param>
        /// <param name="series">The series.</param>
        /// <param name="type">The type.</param>
        /// <param name="outputGeometry">The output geometry.</param>
        /// <returns></returns>
        public List<GearboxModel> LookupGearbox(List<string> vendor = null, List<string> series = null, GearboxDesignType type = null, GearboxOutputGeometry outputGeometry = null)
        {
            // Size, stages and ratios are left unfiltered and deprecated gearboxes are excluded.
            return LookupGearbox(vendor, series, null, type, outputGeometry, null, null);
        }

        /// <summary>
        /// Lookups the gearbox.
        /// </summary>
        /// <param name="vendor">The vendor.</param>
        /// <param name="series">The series.</param>
        /// <param name="size">The size.</param>
        /// <param name="type">The type.</param>
        /// <param name="outputGeometry">The output geometry.</param>
        /// <param name="stages">The stages.</param>
        /// <param name="gearRatios">The gear ratios.</param>
        /// <param name="includeDeprecatedGearboxes">if set to <c>true</c> [include deprecated gearboxes].</param>
        /// <returns></returns>
        public List<GearboxModel> LookupGearbox(List<string> vendor = null, List<string> series = null, List<string> size = null, GearboxDesignType type = null, GearboxOutputGeometry outputGeometry = null, List<string> stages = null, List<string> gearRatios = null, bool includeDeprecatedGearboxes = false)
        {
            // A null or empty list means "no filter" for that criterion. A flag filter matches
            // when the gearbox has every flag in the filter value. Results are sorted by size,
            // then by gear ratio.
            var retVal = from d in modelList
                         where
                         (includeDeprecatedGearboxes || IsNotDeprecated(d))
                         &&
                         (vendor == null || vendor.Count == 0 || vendor.Contains(d.Vendor))
                         &&
                         (series == null || series.Count == 0 || series.Contains(d.SeriesType))
                         &&
                         (size == null || size.Count == 0 || size.Contains(d.SizeType))
                         &&
                         (type == null || d.DesignType.HasFlag(type))
                         &&
                         (outputGeometry == null || d.OutputGeometry.HasFlag(outputGeometry))
                         &&
                         (stages == null || stages.Count == 0 || stages.Contains(d.NrOfGearStages.ToString("F0")))
                         &&
                         (gearRatios == null || gearRatios.Count == 0 || gearRatios.Contains(d.GearRatio.ValueInSI.ToString("F0")))
                         orderby d.SizeType, d.GearRatio.ValueInSI
                         select d;

            // The query runs here, so later changes to the model list do not affect the returned
            // list.
            return retVal.ToList();
        }

        /// <summary>
        /// Returns the non-deprecated gearboxes of the given list that fit the motor flange
        /// </summary>
        /// <param name="motor"></param>
        /// <param name="gearboxList"></param>
        /// <returns></returns>
        public static List<GearboxModel> LookupMotorCompatibleGearboxFromList(RotaryMotorAddDataModel motor, List<GearboxModel> gearboxList)
        {
            // Only the motor-side flange fit and deprecation are checked; the input list is left
            // unchanged and the result is sorted by size and ratio.
            var retVal = from d in gearboxList
                         where
                         d.GetMotorSideFlange().IsCompatible(motor.GetFlange())
                         &&
                         IsNotDeprecated(d)
                         orderby d.SizeType, d.GearRatio.ValueInSI
                         select d;

            return retVal.ToList();
        }

        /// <summary>
        /// Returns the non-deprecated gearboxes of the given list that fit the motor flange
        /// </summary>
        /// <param name="motor"></param>
        /// <param name="gearboxList"></param>
        /// <returns></returns>
        public static List<Gearbox> LookupMotorCompatibleGearboxFromList(IRotaryMotorAddData motor, List<Gearbox> gearboxList)
        {
            // Same filter as the model overload, applied to wrapped gearboxes and checking
            // deprecation through the underlying model.
            var retVal = from d in gearboxList
                         where
                         d.GetMotorSideFlange().IsCompatible(motor.RotaryMotorModel.GetFlange())
                         &&
                         IsNotDeprecated(d.Model)
                         orderby d.SizeType, d.GearRatio.ValueInSI
                         select d;

            return retVal.ToList();
        }

        /// <summary>
        /// Returns a queue of the non-deprecated gearboxes of the given list that fit the motor flange
        /// </summary>
        /// <param name="motor"></param>
        /// <param name="gearboxList"></param>
        /// <returns></returns>
        public static Queue<Gearbox> LookupMotorCompatibleGearboxQueueFromList(IRotaryMotorAddData motor, List<Gearbox> gearboxList)
        {
            // Unlike the list variants, the queue keeps the input order and does not sort.
            var retVal = new Queue<Gearbox>();
            
            foreach(Gearbox gb in gearboxList)
            {
                if (gb.GetMotorSideFlange().IsCompatible(motor.RotaryMotorModel.GetFlange()) && IsNotDeprecated(gb.Model))
                    retVal.Enqueue(gb);
            }

            return retVal;
        }

        /// <summary>
        /// return a list of gearboxes narrowed down on the motor flange
        /// </summary>
        /// <param name="motor"></param>
        /// <param name="vendor"></param>
        /// <param name="series"></param>
        /// <returns></returns>
        public List<GearboxModel> LookupMotorCompatibleGearbox(RotaryMotorAddDataModel motor, List<string> vendor = null, List<string> series = null)
        {
            // Filters the whole pool, so deprecated gearboxes are always excluded here; vendor and
            // series work as in LookupGearbox.
            var retVal = from d in modelList
                         where
                         d.GetMotorSideFlange().IsCompatible(motor.GetFlange())
                         &&
                         (vendor == null || vendor.Count == 0 || vendor.Contains(d.Vendor))
                         &&
                         (series == null || series.Count == 0 || series.Contains(d.SeriesType))
                         &&
                         IsNotDeprecated(d)
                         orderby d.SizeType, d.GearRatio.ValueInSI
                         select d;

            return retVal.ToList();
        }

        /// <summary>
        /// Converts to gearboxlist.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        public static List<Gearbox> ConvertToGearboxList(IList<GearboxModel> list)
        {
            // Null input gives null rather than an empty list.
            if (list == null)
                return null;

            List<Gearbox> newList = new List<Gearbox>();
            foreach (GearboxModel g in list)
            {
                newList.Add(new Gearbox(g));
            }

            return newList;
        }

        /// <summary>
        /// Converts to gearboxlist.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        public static List<Gearbox> ConvertToGearboxList(IList<IArticleModel> list)
        {
            if (list == null)
                return null;

            List<Gearbox> newList = new List<Gearbox>();
            foreach (IArticleModel a in list)
            {
                // Items that are not gearbox models are dropped silently, so the result can be
                // shorter than the input.
                if (a is GearboxModel g)
                {
                    newList.Add(new Gearbox(g));
                }
            }

            return newList;
        }
    }
}
