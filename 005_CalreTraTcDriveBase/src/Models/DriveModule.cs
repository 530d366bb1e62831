/*
 * Wraps a catalogue drive module model as an orderable article and exposes its infeed, axis,
 * capacitance, braking resistor, chopper and regenerator data. The constructor picks default mains
 * supply, mains voltage and chopper threshold, and every supply-dependent property reads the model
 * for the currently selected InfeedMainsSupply. Changing InfeedMainsSupply,
 * InfeedMainsSupplyVoltage or ChopperThresholdVoltage therefore changes the currents, powers,
 * energies and nominal data reported afterwards. GetNominalData assembles these values into a
 * parameter table for display. createArticleFromXml first reads into a model-less stub and then
 * rebuilds a fully initialised article from the stub's model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveCommon.Culture;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Util;

namespace CalreTra.TcDriveBase.Models
{
  //**********************************************************
  /// <summary>
  /// A drive module
  /// </summary>
  //**********************************************************
  public class DriveModule : Article<DriveModuleModel>, IDriveModule, IComparable, IComparable<DriveModule>
  {
    //**********************************************************
    /// <summary>
    /// Private proteced Constructor of DriveModule 
    /// </summary>
    //**********************************************************
    private DriveModule()
      : base(true)
    {
    }


    //**********************************************************
    /// <summary>
    /// Constructor of DriveModule
    /// </summary>
    /// <param name="model">Drive Module Model</param>
    //**********************************************************
    public DriveModule(DriveModuleModel model)
      : base(model, true)
    {
      // set default settings
      if (model.IsInDriveGroup(2u) || model.IsInDriveGroup(8u))
      {
        // Groups 2 and 8 default to a three-phase AC supply at 400 V with the chopper threshold at
        // 830 V, the same values as the final fallback branch.
        InfeedMainsSupply = MainSupplyType.PHASE_3_AC;
        InfeedMainsSupplyVoltage = new MDDouble(400.0, new VoltageUnit());
        ChopperThresholdVoltage = new MDDouble(830.0, new VoltageUnit());
      }
      else if (model.IsInDriveGroup(4u) || model.IsInDriveGroup(16u))
      {
        // Groups 4 and 16 default to a DC supply at 48 V, so InfeedDCLinkVoltage equals this
        // voltage without the square-root-of-two factor applied to AC supplies.
        InfeedMainsSupply = MainSupplyType.PHASE_1_DC;
        InfeedMainsSupplyVoltage = new MDDouble(48.0, new VoltageUnit());
        ChopperThresholdVoltage = new MDDouble(50.0, new VoltageUnit());
      }
      else if (model.IsInDriveGroup(1u))
      {
        // Inside group 1 the eighth character of the general order code selects the voltage
        // variant. The length check keeps a shorter code from throwing and sends it to the 400 V
        // branch.
        if (model.GeneralOrderCode.Length >= 8 && model.GeneralOrderCode[7] == '1')
        {
          // An eighth order code character of '1' gives 230 V three-phase with a 410 V chopper
          // threshold.
          InfeedMainsSupply = MainSupplyType.PHASE_3_AC;
          InfeedMainsSupplyVoltage = new MDDouble(230.0, new VoltageUnit());
          ChopperThresholdVoltage = new MDDouble(410.0, new VoltageUnit());
        }
        else
        {
          // Any other group 1 code, or one shorter than eight characters, gives 400 V three-phase
          // with an 820 V chopper threshold.
          InfeedMainsSupply = MainSupplyType.PHASE_3_AC;
          InfeedMainsSupplyVoltage = new MDDouble(400.0, new VoltageUnit());
          ChopperThresholdVoltage = new MDDouble(820.0, new VoltageUnit());
        }
      }
      else
      {
        // all other modules
        InfeedMainsSupply = MainSupplyType.PHASE_3_AC;
        InfeedMainsSupplyVoltage = new MDDouble(400.0, new VoltageUnit());
        ChopperThresholdVoltage = new MDDouble(830.0, new VoltageUnit());
      }

      // modify MainSupply if not allowed
      if (!this.Model.InfeedModule.getAllowedMainsSupply().HasFlag(MainSupplyType.PHASE_3_AC) && this.Model.InfeedModule.getAllowedMainsSupply().HasFlag(MainSupplyType.PHASE_1_AC))
      {
        // Runs after every group branch, including the DC groups. If the infeed allows
        // single-phase AC but not three-phase AC, the defaults become 230 V single-phase with a
        // 470 V threshold. No other combination of allowed supplies is corrected here.
        InfeedMainsSupply = MainSupplyType.PHASE_1_AC;
        InfeedMainsSupplyVoltage = new MDDouble(230.0, new VoltageUnit());
        ChopperThresholdVoltage = new MDDouble(470.0, new VoltageUnit());
      }
    }
    //**********************************************************
    /// <summary>
    /// Get collection of Accessories
    /// </summary>
    //**********************************************************
    public IReadOnlyList<Accessory> Accessories
    {
      get
      {
        // Returns every child article of type Accessory in the order the base class supplies them.
        return GetChildArticles<Accessory>();
      }
    }

    /// <summary>
    /// get or setz external Brake Resistance separate, because GetChildArticle only returns AL1xx1 (max. one)
    /// auxiliary function
    /// </summary>
    public BrakeResistance ExtBrakeResistance
    {
      // Reads the single child article typed BrakeResistance. It is kept apart from the cable
      // properties because they use different type arguments.
      get { return GetSingleChildArticle<BrakeResistance>(); }
      set
      {
        // Clearing the resistance also clears its cable, so a cable never stays on the module
        // without the resistor it connects.
        SetSingleChildArticle<BrakeResistance>(value);
        if (value == null)
          ExtBrakeResistanceCable = null;
      }
    }
    /// <summary>
    /// get or setz external Brake Resistance cable separate, because GetChildArticle only returns AL1xx1 (max. one)
    /// auxiliary function
    /// </summary>
    public ArticleWithQuantity<Cable> ExtBrakeResistanceCable
    {
      // Uses the type ArticleWithQuantity<Cable> rather than Cable, so this slot stays separate
      // from DcLinkConnectionCable even though both hold cables.
      get { return GetSingleChildArticle<ArticleWithQuantity<Cable>>(); }
      set
      {
        SetSingleChildArticle<ArticleWithQuantity<Cable>>(value);
      }
    }
    /// <summary>
    /// get or set DC-Link-Connection cable of dcLinkGroup
    /// auxiliary function
    /// </summary>
    public Cable DcLinkConnectionCable
    {
      // Uses the plain Cable type argument, which keeps this slot apart from the quantity-wrapped
      // brake resistance cable.
      get { return GetSingleChildArticle<Cable>(); }
      set { SetSingleChildArticle<Cable>(value); }
    }

    /// <summary>
    /// Resolves the model for an order code through the shared drive pool singleton. The unique
    /// order code argument is not used in this lookup.
    /// </summary>
    protected override DriveModuleModel GetDataModelFromOrderCode(string ordercode, string uniqueOrderCode)
    {
      // The pool instance is shared across all articles, so every drive module resolves order
      // codes against the same drive data.
      var pool = PoolExtra<DrivePoolExtra, DriveModuleModel, DrivesDataSheet, DrivePool, DriveParameterType>.Instance;
      var driveModuleModel = pool.LookupFromOrderCode(ordercode);

      return driveModuleModel;
    }

    public override ParameterCollection GetNominalData(CultureInfo cult)
    {
      // check culture
      cult = CultureHelperBase.CheckCulture(cult);

      // Definitions and values are filled as two parallel lists. Each AddRange or Add on one list
      // is matched by the same number of entries on the other, so index i of both lists describes
      // one parameter when they are joined at the end.
      var paramDefs = new List<ParameterDefinition>();
      var paramValues = new List<double>();

      if (isPowerSupply)
      {
        // Power supplies whose order code starts with "PS" report only the DC continuous and peak
        // current, with unsuffixed keys. They get no voltage range and no per-supply loop.
        if (this.OrderCode.StartsWith("PS"))
        {
          paramDefs.AddRange(new[]{
                               new DoubleParameterDefinition("infeedContCurrent", CultureHelperBasic.Inst.GetTranslation("CurrentRatedOutput", cult), UnitType.CURRENT), 
                               new DoubleParameterDefinition("infeedPeakCurrent", CultureHelperBasic.Inst.GetTranslation("CurrentOutputMax", cult), UnitType.CURRENT)});
          paramValues.AddRange(new[]{(Model.InfeedModule.getContCurrent(MainSupplyType.PHASE_1_DC).ValueInSI), 
                                   Model.InfeedModule.getPeakCurrent(MainSupplyType.PHASE_1_DC).ValueInSI});
        }
        else
        {
          // Goes through every MainSupplyType value. Values outside the three listed supply kinds,
          // such as NONE, reach the default case and are skipped by continue.
          foreach (MainSupplyType supply in Enum.GetValues(typeof(MainSupplyType)))
          {
            string supplyString = "";
            string supplyStringExtended = "";
            switch (supply)
            {
              case MainSupplyType.PHASE_1_DC:
                supplyString = "1-";
                supplyStringExtended = "1dc";
                break;
              case MainSupplyType.PHASE_1_AC:
                supplyString = "1~";
                supplyStringExtended = "1ac";
                break;
              case MainSupplyType.PHASE_3_AC:
                supplyString = "3~";
                supplyStringExtended = "3ac";
                break;
              default:
                continue;
            }

            // The allowed supplies are treated as bit flags. A supply kind produces parameters
            // only when its flag is set. For example, if 1-phase AC and 3-phase AC are allowed,
            // eight parameters are added, with keys ending in "1ac" and "3ac" and labels ending in
            // "1~" and "3~".
            if ((Model.InfeedModule.getAllowedMainsSupply() & supply) != MainSupplyType.NONE)
            {
              paramDefs.AddRange(new[]{
                                 new DoubleParameterDefinition("infeedMinVoltage" + supplyStringExtended, CultureHelperBasic.Inst.GetTranslation("InfeedMinVoltage", cult) + " " + supplyString, UnitType.VOLTAGE), 
                                 new DoubleParameterDefinition("infeedMaxVoltage" + supplyStringExtended, CultureHelperBasic.Inst.GetTranslation("InfeedMaxVoltage", cult) + " " + supplyString, UnitType.VOLTAGE), 
                                 new DoubleParameterDefinition("infeedContCurrent" + supplyStringExtended, CultureHelperBasic.Inst.GetTranslation("InfeedContCurrent", cult) + " " + supplyString, UnitType.CURRENT), 
                                 new DoubleParameterDefinition("infeedPeakCurrent" + supplyStringExtended, CultureHelperBasic.Inst.GetTranslation("InfeedMaxCurrent", cult) + " " + supplyString, UnitType.CURRENT)});
              // The four values are pushed in the same order as the four definitions above:
              // minimum voltage, maximum voltage, continuous current, peak current.
              paramValues.AddRange(new[]{(Model.InfeedModule.getAllowedMinSupplyVoltage(supply).ValueInSI), 
                                       (Model.InfeedModule.getAllowedMaxSupplyVoltage(supply).ValueInSI), 
                                       (Model.InfeedModule.getContCurrent(supply).ValueInSI), 
                                       (Model.InfeedModule.getPeakCurrent(supply).ValueInSI)});
            }
          }
        }
      }

      // These axis values are not taken from the mains settings of the nominal table. They use the
      // current InfeedMainsSupply and InfeedMainsSupplyVoltage, through the current configs.
      if (isAxisModule)
      {
        paramDefs.AddRange(new[]{
                           new DoubleParameterDefinition("nr", CultureHelperBasic.Inst.GetTranslation("NumberofChannels", cult), UnitType.SCALAR), 
                           new DoubleParameterDefinition("contCurrent", CultureHelperBasic.Inst.GetTranslation("ChannelNomCurrent", cult), UnitType.CURRENT), 
                           new DoubleParameterDefinition("peakCurrent", CultureHelperBasic.Inst.GetTranslation("ChannelPeakCurrent", cult), UnitType.CURRENT)});
        // The unsigned channel count is widened to double so it fits in the value array beside the
        // currents.
        paramValues.AddRange(new[]{AxisNrOfChannels, GetAxisContCurrent().ValueInSI, GetAxisPeakCurrent().ValueInSI});
        // Device-level currents are listed only for modules with more than one channel. With a
        // single channel they would repeat the channel currents.
        if (AxisNrOfChannels > 1)
        {
          // multiple channels: add channel parameters
          paramDefs.AddRange(new[]{
                             new DoubleParameterDefinition("contDeviceCurrent", CultureHelperBasic.Inst.GetTranslation("DeviceNomCurrent", cult), UnitType.CURRENT), 
                             new DoubleParameterDefinition("peakDeviceCurrent", CultureHelperBasic.Inst.GetTranslation("DevicePeakCurrent", cult), UnitType.CURRENT)});
          paramValues.AddRange(new[]{GetAxisContDeviceCurrent().ValueInSI, GetAxisPeakDeviceCurrent().ValueInSI});
        }
      }

      if (isCapacitance)
      {
        // Capacitance is read for the currently selected mains supply.
        paramDefs.Add(new DoubleParameterDefinition("cap", CultureHelperBasic.Inst.GetTranslation("Capacitance", cult), UnitType.CAPACITANCE));
        paramValues.Add(Capacitance.ValueInSI);
      }

      if (isBrakingModule)
      {
        // The internal resistor's rated power uses the "Internal" label so it can be told apart
        // from the chopper's external resistor power added below.
        paramDefs.Add(new DoubleParameterDefinition("bleederContPower", CultureHelperBasic.Inst.GetTranslation("BrakeResistanceRatedPower", cult) + " " + CultureHelperBasic.Inst.GetTranslation("Internal", cult), UnitType.POWER));
        paramValues.Add(BleederContPower.ValueInSI);
        // Adds one peak power row per overload duty cycle in the model. For a factor of 0.5 the
        // key is "bleederPeakPower0.5" and the label contains "50 %".
        foreach (var factor in Model.ResistanceModule.getOverloadFactorsDutyCycles())
        {
          paramDefs.Add(new DoubleParameterDefinition("bleederPeakPower" + factor.ToString(), CultureHelperBasic.Inst.GetTranslation("BrakeResistancePeakPower", cult) + " " + CultureHelperBasic.Inst.GetTranslation("Internal", cult) + " " + (factor * 100).ToString() + " % " + CultureHelperBasic.Inst.GetTranslation("DutyCycle", cult), UnitType.POWER));
          // Each peak power also depends on the current ChopperThresholdVoltage, through
          // getBleederPeakPower.
          paramValues.Add(getBleederPeakPower(factor).ValueInSI);
        }
      }

      if (isChopper)
      {
        paramDefs.AddRange(new[]{
                           new DoubleParameterDefinition("chopperContPower", CultureHelperBasic.Inst.GetTranslation("BrakeResistanceRatedPower", cult) + " " + CultureHelperBasic.Inst.GetTranslation("External", cult), UnitType.POWER), 
                           new DoubleParameterDefinition("chopperPeakPower", CultureHelperBasic.Inst.GetTranslation("BrakeResistancePeakPower", cult) + " " + CultureHelperBasic.Inst.GetTranslation("External", cult), UnitType.POWER), 
                           new DoubleParameterDefinition("maxDcLinkVoltage", CultureHelperBasic.Inst.GetTranslation("Max", cult) + " " + CultureHelperBasic.Inst.GetTranslation("DcLinkVoltage", cult), UnitType.VOLTAGE)});
        // The chopper's maximum DC link voltage row shows the model's maximum threshold voltage,
        // not the ChopperThresholdVoltage set on this article.
        paramValues.AddRange(new[]{ChopperContPower.ValueInSI, 
                                 ChopperPeakPower.ValueInSI, 
                                 ChopperMaxThresholdVoltage.ValueInSI});
      }

      // The two lists are turned into arrays of equal length. A module with none of the five role
      // flags gives an empty collection.
      return new ParameterCollection(paramDefs.ToArray(), paramValues.ToArray());
    }

    public override IArticleWithQuantity CreateIArticleWithQuantity()
    {
      // Wraps this article with a quantity of one.
      return new ArticleWithQuantity<DriveModule>(this, 1);
    }

    protected override DSType DataSheetType
    {
      get { return DSType.Drive; }
    }

    public override bool HasPicture
    {
      get
      {
        // A frontal picture ID alone is enough to report a picture, matching the fallback in
        // GetPicture.
        return base.HasPicture || !string.IsNullOrEmpty(Model.FrontalPictureID);
      }
    }

    /// <summary>
    /// Picks the orthogonal picture ID first and the frontal ID second, then loads it as a drive
    /// PNG file.
    /// </summary>
    public override ImageSource GetPicture(PictureFileType fileType = PictureFileType.Png)
    {
      string pictureId = null;
      AddFilePool.AddFileSet addFileSet = null;
      if (!string.IsNullOrEmpty(Model.PictureID))
      {
        pictureId = Model.PictureID;
      }
      else if (!string.IsNullOrEmpty(Model.FrontalPictureID))
      {
        pictureId = Model.FrontalPictureID;
      }
      if (!string.IsNullOrEmpty(pictureId))
      {
        // The file set stays null when neither ID is set, and AddFileUtil.GetPicture is still
        // called with that null.
        addFileSet = AddFilePool.Instance.GetPngFile(pictureId, DSType.Drive);
      }
      return AddFileUtil.GetPicture(addFileSet, fileType);
    }

    //**********************************************************
    /// <summary>
    /// Returns the specified picture of this article
    /// </summary>
    /// <returns>Article picture</returns>
    //**********************************************************
    public ImageSource GetPicture(PicturePerspective persp, PictureFileType fileType = PictureFileType.Png)
    {
      string pictureId = null;
      AddFilePool.AddFileSet addFileSet = null;
      // Unlike the override above, there is no fallback between perspectives. Only Orthogonal and
      // Front select an ID, and any other perspective leaves the ID null.
      if (persp == PicturePerspective.Orthogonal)
      {
        pictureId = Model.PictureID;
      }
      else if (persp == PicturePerspective.Front)
      {
        pictureId = Model.FrontalPictureID;
      }
      if (!string.IsNullOrEmpty(pictureId))
      {
        addFileSet = AddFilePool.Instance.GetPngFile(pictureId, DSType.Drive);
      }
      return AddFileUtil.GetPicture(addFileSet, fileType);
    }

    public override bool HasEcadMacro
    {
      get
      {
        // An ECAD macro is reported only when the model carries a non-empty link.
        return !string.IsNullOrEmpty(Model.EplanLink);
      }
    }

    public override string GetEcadMacroHyperlink()
    {
      if (HasEcadMacro)
      {
        return Model.EplanLink;
      }
      else
      {
        // Without a model link, the base class's hyperlink is used.
        return base.GetEcadMacroHyperlink();
      }
    }

    /// <summary>
    /// Infeed Mains Settings
    /// </summary>
    //**********************************************************
    /// <summary>
    /// Returns infeed dc link voltage considering selected mains supply
    /// </summary>
    //**********************************************************
    public MDDouble InfeedDCLinkVoltage
    {
      // Converts the selected mains voltage into DC link voltage.
      get
      {
        // check mains supply
        switch (InfeedMainsSupply)
        {
          // A DC input feeds the DC link directly, so the mains voltage is returned as it is.
          case MainSupplyType.PHASE_1_DC:
            // for axis module 48V infeeds, input at X3 is direct connected to dc link (at the module)
            return InfeedMainsSupplyVoltage;
          case MainSupplyType.PHASE_1_AC:
          case MainSupplyType.PHASE_3_AC:
            // AC supplies give the peak of the RMS mains voltage. 400 V gives about 565.7 V, and
            // 230 V gives about 325.3 V.
            return InfeedMainsSupplyVoltage * Math.Sqrt(2);
          default:
            // NONE and any other supply type give 0 V.
            return new MDDouble(0, new VoltageUnit());
        }
      }
    }
    //**********************************************************
    /// <summary>
    /// Set/Gets mains supply for infeed module
    /// Default: MainSupplyType.PHASE_3_AC
    /// </summary>
    //**********************************************************
    public MainSupplyType InfeedMainsSupply { get; set; }
    //**********************************************************
    /// <summary>
    /// Set/Gets mains supply voltage for infeed module
    /// </summary>
    //**********************************************************
    public MDDouble InfeedMainsSupplyVoltage { get; set; }


    //**********************************************************
    /// <summary>
    /// Returns (if drive module is AL1) capacitance storable energy until it gets the specified chopper enable threshold (ChopperPresetVoltage)
    /// considering selected mains supply
    /// </summary>
    //**********************************************************
    public MDDouble CapacitanceStorableEnergy
    {
      get
      {
        // Computes the energy difference ½·C·(Uth² − Udc²) between the chopper threshold and the
        // resting DC link voltage. With Uth = 830 V, 400 V three-phase (Udc² = 320000 V²) and C =
        // 1 mF, this gives 0.5 × 368900 × 0.001 ≈ 184.45 J. A threshold below the DC link voltage
        // makes the result negative.
        return new MDDouble(0.5 * (ChopperThresholdVoltage.ValueInSI * ChopperThresholdVoltage.ValueInSI - InfeedDCLinkVoltage.ValueInSI * InfeedDCLinkVoltage.ValueInSI) * Capacitance.ValueInSI,
                            new EnergyUnit());
      }
    }
    //**********************************************************
    /// <summary>
    /// Not used
    /// </summary>
    //**********************************************************
    public BrakeResistanceOption ChopperBrakeResistanceOption
    {
      get { return Model.PossibleBrakingResistanceOption; }
    }
    //**********************************************************
    /// <summary>
    /// Set/Gets Chopper threshold voltage
    /// </summary>
    //**********************************************************
    public MDDouble ChopperThresholdVoltage { get; set; }

    //**********************************************************
    /// <summary>
    /// Returns cabinet power loss of the drive module
    /// </summary>
    /// <param name="nomInfeedPower">Nominal infeed output power</param>
    /// <param name="nomAxisCurrent">Nominal axis current (in case of multi-axis modules sum of all motor phase currents)</param>
    /// <param name="supply">Mains supply type</param>
    /// <param name="umain">Mains voltage</param>
    /// <returns></returns>
    //**********************************************************
    public MDDouble GetCabinetPowerLoss(MDDouble nomInfeedPower, MDDouble nomAxisCurrent, MainSupplyType supply = MainSupplyType.NONE, MDDouble umain = null)
    {
      // The loss calculation is handed to the model's calculator together with the optional supply
      // and mains voltage. If a module has no calculator, the method returns null, so callers must
      // handle a null result.
      if (Model.CabinetPowerLossCalculator != null)
      {
        return Model.CabinetPowerLossCalculator.GetPowerLoss(nomInfeedPower, nomAxisCurrent, supply, umain);
      }
      else
      {
        return null;
      }
    }

    //**********************************************************
    /// <summary>
    /// Gets device type of drive module
    /// </summary>
    //**********************************************************
    public DriveDeviceType DeviceType
    {
      get
      {
        return Model.DeviceType;
      }
    }
    //**********************************************************
    /// <summary>
    /// Gets function type of drive module
    /// </summary>
    //**********************************************************
    public DriveFunctionType Type
    {
      get
      {
        return Model.Type;
      }
    }

    //**********************************************************
    /// <summary>
    /// Returns if drive module is infeed/power supply module (max one for a corresponding drive group)
    /// </summary>
    //**********************************************************
    public bool isPowerSupply
    {
      // The role flags below are read from the model on each access. They control which sections
      // GetNominalData adds.
      get { return Model.isPowerSupply; }
    }

    //**********************************************************
    /// <summary>
    /// Returns if drive module is AL1 (getPowerLossData(false/true).Capacitance valid)
    /// </summary>
    //**********************************************************
    public bool isCapacitance
    {
      get { return Model.isCapacitance; }
    }

    //**********************************************************
    /// <summary>
    /// Returns if drive module is Axis module
    /// </summary>
    //**********************************************************
    public bool isAxisModule
    {
      get { return Model.isAxisModule; }
    }

    //**********************************************************
    /// <summary>
    /// Returns if drive module is a chopper
    /// </summary>
    //**********************************************************
    public bool isChopper
    {
      get
      {
        return Model.isChopper;
      }
    }

    public bool isBrakingModule
    {
      get
      {
        return Model.isBrakingModule;
      }
    }

    //**********************************************************
    /// <summary>
    /// Not used
    /// </summary>
    //**********************************************************
    public bool isRegenerator
    {
      get
      {
        return Model.isRegenerator;
      }
    }

    //**********************************************************
    /// <summary>
    /// Get Infeed cont. current
    /// </summary>
    //**********************************************************
    public MDDouble InfeedContCurrent
    {
      // Like the other infeed values, this is looked up per call for the current
      // InfeedMainsSupply, so it follows any later change of the supply.
      get { return Model.InfeedModule.getContCurrent(InfeedMainsSupply); }
    }
    //**********************************************************
    /// <summary>
    /// Get Infeed peak current
    /// </summary>
    //**********************************************************
    public MDDouble InfeedPeakCurrent
    {
      get { return Model.InfeedModule.getPeakCurrent(InfeedMainsSupply); }
    }
    //**********************************************************
    /// <summary>
    /// Get Infeed efficiency
    /// </summary>
    //**********************************************************
    public MDDouble InfeedEfficiency
    {
      get { return Model.InfeedModule.getEfficiency(InfeedMainsSupply); }
    }

    public MainSupplyType InfeedAllowedMainsSupply
    {
      // Returns the allowed supplies as flags. This is the same value the constructor and
      // GetNominalData test bit by bit.
      get { return Model.InfeedModule.getAllowedMainsSupply(); }
    }

    public MDDouble InfeedAllowedMinSupplyVoltage
    {
      get { return Model.InfeedModule.getAllowedMinSupplyVoltage(InfeedMainsSupply); }
    }

    public MDDouble InfeedAllowedMaxSupplyVoltage
    {
      get { return Model.InfeedModule.getAllowedMaxSupplyVoltage(InfeedMainsSupply); }
    }

    public MDDouble Capacitance
    {
      // Reads the capacitance for the current supply. CapacitanceStorableEnergy and GetNominalData
      // both use it.
      get { return Model.CapacitanceModule.getCapacitance(InfeedMainsSupply); }
    }

    public uint AxisNrOfChannels
    {
      // The channel count decides whether GetNominalData adds the device-level current rows.
      get { return Model.AxisModule.NrOfChannels; }
    }


    /// <summary>
    /// Passes the current mains supply and voltage to the continuous current config, along with the
    /// optional cooling, channel and PWM arguments. The default channel of −1 and null values are
    /// passed through unchanged. Returns null when the model has no continuous current config.
    /// </summary>
    public MDDouble GetAxisContCurrent(MotorAddCoolingDefinition? cooling = null, int ChannelNr = -1, MDDouble pwm = null)
    {
      if (AxisContCurrentConfig != null)
      {
        return AxisContCurrentConfig.GetCurrent(InfeedMainsSupply, InfeedMainsSupplyVoltage, cooling, ChannelNr, pwm);
      }
      else
      {
        return null;
      }
    }

    public MDDouble AxisContCurrent
    {
      // Shortcut for GetAxisContCurrent with all defaults.
      get { return GetAxisContCurrent(); }
    }

    public AxisCurrentConfig AxisContCurrentConfig
    {
      get
      {
        return Model.AxisModule.ContCurrentConfig;
      }
    }

    /// <summary>
    /// Works the same way as GetAxisContCurrent, but uses the peak current config. Returns null
    /// when that config is absent.
    /// </summary>
    public MDDouble GetAxisPeakCurrent(MotorAddCoolingDefinition? cooling = null, int ChannelNr = -1, MDDouble pwm = null)
    {
      if (AxisPeakCurrentConfig != null)
      {
        return AxisPeakCurrentConfig.GetCurrent(InfeedMainsSupply, InfeedMainsSupplyVoltage, cooling, ChannelNr, pwm);
      }
      else
      {
        return null;
      }
    }

    public MDDouble AxisPeakCurrent
    {
      get { return GetAxisPeakCurrent(); }
    }

    public AxisCurrentConfig AxisPeakCurrentConfig
    {
      get
      {
        return Model.AxisModule.PeakCurrentConfig;
      }
    }

    public MDDouble GetAxisContDeviceCurrent(MotorAddCoolingDefinition? cooling = null, int ChannelNr = -1, MDDouble pwm = null)
    {

      // Multi-channel modules carry a separate device config. When it is absent, the channel
      // config is used instead, so a single-channel module reports the channel current as its
      // device current.
      if (AxisContDeviceCurrentConfig != null)
      {
        return AxisContDeviceCurrentConfig.GetCurrent(InfeedMainsSupply, InfeedMainsSupplyVoltage, cooling, ChannelNr, pwm);
      }
      else if (AxisContCurrentConfig != null)
      {
        // not multi channel module, set channel data
        return AxisContCurrentConfig.GetCurrent(InfeedMainsSupply, InfeedMainsSupplyVoltage, cooling, ChannelNr, pwm);
      }
      else
      {
        return null;
      }
    }

    public MDDouble AxisContDeviceCurrent
    {
      get { return GetAxisContDeviceCurrent(); }
    }

    public AxisCurrentConfig AxisContDeviceCurrentConfig
    {
      get
      {
        return Model.AxisModule.ContDeviceCurrentConfig;
      }
    }

    public MDDouble GetAxisPeakDeviceCurrent(MotorAddCoolingDefinition? cooling = null, int ChannelNr = -1, MDDouble pwm = null)
    {
      // Same fallback as the continuous device current: the device peak config first, then the
      // channel peak config, then null.
      if (AxisPeakDeviceCurrentConfig != null)
      {
        return AxisPeakDeviceCurrentConfig.GetCurrent(InfeedMainsSupply, InfeedMainsSupplyVoltage, cooling, ChannelNr, pwm);
      }
      else if (AxisPeakCurrentConfig != null)
      {
        // not multi channel module, set channel data
        return AxisPeakCurrentConfig.GetCurrent(InfeedMainsSupply, InfeedMainsSupplyVoltage, cooling, ChannelNr, pwm);
      }
      else
      {
        return null;
      }
    }

    public MDDouble AxisPeakDeviceCurrent
    {
      get { return GetAxisPeakDeviceCurrent(); }
    }

    public AxisCurrentConfig AxisPeakDeviceCurrentConfig
    {
      get
      {
        return Model.AxisModule.PeakDeviceCurrentConfig;
      }
    }

    public MDDouble AxisEfficiency
    {
      get { return Model.AxisModule.getEfficiency(InfeedMainsSupply); }
    }

    //**********************************************************
    /// <summary>
    /// Returns cable length from Axis1 terminal X5 U-V-W to motor (when using additional motor/brake choke)
    /// or 0 for no additional motor/brake choke needed (external motor/brake choke has to be used instead)
    /// </summary>
    //**********************************************************
    public MDDouble AxisMotorChokeCableLength
    {
      // Per the model, a result of 0 means an external motor/brake choke is needed instead of the
      // added choke. The value follows the current supply.
      get { return Model.AxisModule.getMotorChokeCableLength(InfeedMainsSupply); }
    }

    public MDDouble AxisMotorMaxCableLength
    {
      // Maximum motor cable length for the current supply.
      get { return Model.AxisModule.getMotorMaxCableLength(InfeedMainsSupply); }
    }

    public FeedbackDict.FeedbackEnum AxisAllowedFeedbacks
    {
      get { return Model.AxisModule.AllowedFeedbacks; }
    }

    public IReadOnlyDictionary<AbsolutePositionInterfaceType, MDDouble> AxisMaxAbsPosInterfaceFreqLimit
    {
      get { return Model.AxisModule.MaxAbsPosInterfaceFreqLimit; }
    }

    public IReadOnlyDictionary<RelativePositionInterfaceType, MDDouble> AxisMaxRelPosInterfaceFreqLimit
    {
      get { return Model.AxisModule.MaxRelPosInterfaceFreqLimit; }
    }



    public MDDouble ChopperContPower
    {
      // Chopper values below are looked up for the current InfeedMainsSupply, so they follow any
      // change to the supply.
      get { return Model.ChopperModule.getContPower(InfeedMainsSupply); }
    }

    //**********************************************************
    /// <summary>
    /// Returns min resistance value (only required for chopper modules)
    /// </summary>
    //**********************************************************
    public MDDouble ChopperMinResistance
    {
      get { return Model.ChopperModule.getMinResistance(InfeedMainsSupply); }
    }

    public MDDouble ChopperPeakPower
    {
      get { return Model.ChopperModule.getPeakPower(InfeedMainsSupply); }
    }

    //**********************************************************
    /// <summary>
    /// Returns min threshold voltage (only required for chopper modules)
    /// </summary>
    //**********************************************************
    public MDDouble ChopperMinThresholdVoltage
    {
      get { return Model.ChopperModule.getMinThresholdVoltage(InfeedMainsSupply); }
    }
    //**********************************************************
    /// <summary>
    /// Returns max threshold voltage (only required for chopper modules)
    /// </summary>
    //**********************************************************
    public MDDouble ChopperMaxThresholdVoltage
    {
      // GetNominalData reports this model limit as the maximum DC link voltage. It is not linked
      // to the ChopperThresholdVoltage that the constructor sets.
      get { return Model.ChopperModule.getMaxThresholdVoltage(InfeedMainsSupply); }
    }

    public MDDouble ChopperEfficiency
    {
      get { return Model.ChopperModule.getEfficiency(InfeedMainsSupply); }
    }

    public MDDouble BleederResistance
    {
      // Resistor values are read without a supply type, unlike the chopper values.
      get { return Model.ResistanceModule.Resistance; }
    }

    public MDDouble BleederContPower
    {
      get { return Model.ResistanceModule.NominalPower; }
    }

    public MDDouble getBleederPeakPower(double dutyCycle)
    {
      // Passes the current supply, the requested duty cycle and the current chopper threshold in
      // volts (SI units). Changing the threshold changes the peak power reported for every duty
      // cycle.
      return Model.ResistanceModule.getPeakPower(InfeedMainsSupply, dutyCycle, ChopperThresholdVoltage.ValueInSI);
    }

    public bool RegeneratorIsAllowedMainsSupply(MDDouble voltage, MainSupplyType supplyType)
    {
      // Asks the regenerator data whether the given voltage and supply type are allowed. This
      // article's own mains settings are not consulted.
      return Model.RegeneratorModule.IsAllowedMainsSupply(voltage, supplyType);
    }

    public MDDouble MinimalSetableDCLinkVoltage
    {
      get
      {
        // The lower and upper settable DC link voltages come straight from the regenerator data.
        return Model.RegeneratorModule.MinimalSetableDCLinkVoltage;
      }
    }

    public MDDouble MaximalSetableDCLinkVoltage
    {
      get
      {
        return Model.RegeneratorModule.MaximalSetableDCLinkVoltage;
      }
    }
    /// <summary>
    /// Creates a DriveModule from a engineering Xml file
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    public static DriveModule createArticleFromXml(XmlReader reader)
    {
      // The stub is built with the model-less constructor, so reading the XML can set the model
      // before any defaults are applied.
      var stubArticle = new DriveModule();
      stubArticle.ReadXml(reader);
      if (!stubArticle.ModelIsInitialized)
      {
        // If the XML gave no usable model, the stub itself is returned. It has none of the mains
        // and chopper defaults that the model constructor sets.
        return stubArticle;
      }
      // Building a new article from the loaded model runs the constructor's default selection.
      // Only the order code parameters and child articles are carried over below.
      var article = new DriveModule(stubArticle.Model);
      // Copies only the order code parameters that are set, by index, so parameters never set in
      // the XML keep the new article's values.
      for (var i = 0; i < stubArticle.OrderCodeConfiguration.NrOfParameters; i++)
      {
        if (stubArticle.OrderCodeConfiguration.ParameterIsSet(i))
        {
          article.OrderCodeConfiguration.SetTextParameter((uint)i, stubArticle.OrderCodeConfiguration.GetTextParameter((uint)i));
        }
      }
      foreach (var childArticle in stubArticle.ChildArticles)
      {
        article.ChildArticles.Add(childArticle);
      }
      // The stub's list is cleared after the move so the two articles do not share the same
      // children.
      stubArticle.ChildArticles.Clear();

      return article;
    }

    public int CompareTo(DriveModule cmp)
    {
      // Ordering is fully delegated to the models, so two modules with equal models compare as
      // equal.
      return Model.CompareTo(cmp.Model);
    }

    public int CompareTo(object obj)
    {
      // A non-null object of another type raises ArgumentException. A DriveModule is compared
      // through its model.
      if (obj != null && !(obj is DriveModule))
      {
        throw new ArgumentException("Object must be of type DriveModule");
      }
      return CompareTo(obj as DriveModule);
    }
  }
}
