/*
 * Decides whether the running Scope API may use a requested feature by turning the installed
 * licenses into a product level and checking it against the levels each feature allows.
 * ValidateFeature(Features) maps each feature to a message and a list of allowed
 * Scope2ProductLevel values and passes them to the string overload. That overload gets the level
 * from SetProductLevel, which reuses the static productLevel or rebuilds it from the license
 * service under productLevelLock. Record features return false instead, so ValidateFeatureInter
 * can choose the allowed levels by counting enabled channels in DataPool. The
 * ScopeServerProductLevel overloads do the same against the static ServerProductLevel, and the Try
 * methods turn the outcome into a bool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using System.ServiceProcess;
using TwinCAT.Services;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public abstract partial class ScopeProjectBase : MeasurementProjectBase, IScopeMember, IDisposable
    {
        /// <summary>
        /// method checks the (Project)Product Level  
        /// </summary>
        /// <param name="Feature">Featuretype, which is requested to run</param>
        /// <returns>true if feature is accessible</returns>
        public static bool ValidateFeature(Features Feature)
        {
            // Most cases only pass a message and the allowed levels on to the string overload.
            // Nothing here tests the level itself, so a refused feature shows up as an exception
            // from that call, not as a false result.
            switch (Feature)
            {
                case Features.ControlIntegration:
                    // Writes the shared static isFullScopeChild. A host counts as full when the
                    // product name is Scope View or the export tool, or when the lower-cased
                    // process name starts with the Visual Studio or XAE shell prefix.
                    isFullScopeChild = PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.ProductName == TC3ScopeViewProductName || PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.ProductName == Tc3ScopeExportToolProductName || Process.GetCurrentProcess().ProcessName.ToLower().StartsWith(MSVisualStudioProcessName) || Process.GetCurrentProcess().ProcessName.ToLower().StartsWith(TcXaeShellProcessName);
                    // If this project is not hosted by a full Scope product on TwinCAT 3.x, this feature is only allowed in the listed levels
                    if (!isFullScopeChild && PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.TwinCATVersion.Major >= 3)
                    {
                        // Checked only for hosts that are not full Scope and run TwinCAT 3 or
                        // later. For example, a plain application on TwinCAT 3.1 at Level151 is
                        // refused, while the same process inside the XAE shell is never checked.
                        ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Integrate_ScopeViewControl_in_a__NET_application_, Scope2ProductLevel.Level260, Scope2ProductLevel.Level300, Scope2ProductLevel.Level303, Scope2ProductLevel.Level320);
                    }
                    break;
                case Features.LongTermRecord:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Long_term_records___60min_, Scope2ProductLevel.Level151, Scope2ProductLevel.Level260, Scope2ProductLevel.Level300, Scope2ProductLevel.Level320);
                    break;
                case Features.AutoSave:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Auto_Save_after_Stop, Scope2ProductLevel.Level151, Scope2ProductLevel.Level260, Scope2ProductLevel.Level300, Scope2ProductLevel.Level303, Scope2ProductLevel.Level320);
                    break;
                case Features.ExportOnAutoSave:
                    // Some cases pass a literal English message where others use a resource
                    // string. Either way the text reaches the string overload unchanged.
                    ValidateFeature("Export data after Stop", Scope2ProductLevel.Level320, Scope2ProductLevel.Level323);
                    break;
                case Features.AutoRestartRecord:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Auto_restart_Record, Scope2ProductLevel.Level151, Scope2ProductLevel.Level260, Scope2ProductLevel.Level300, Scope2ProductLevel.Level303, Scope2ProductLevel.Level320);
                    break;
                case Features.SubSave:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_SubSaveTrigger, Scope2ProductLevel.Level151, Scope2ProductLevel.Level260, Scope2ProductLevel.Level300, Scope2ProductLevel.Level303, Scope2ProductLevel.Level320);
                    break;
                case Features.ChangeADSSymbol:
                    // MeasurmentWithoutLicence appears only in the lists for symbol change, stop
                    // mode, SVDX and CSV/Bin/Event export and new channels. Any other feature is
                    // refused at that level.
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Change_ADS_Variable, Scope2ProductLevel.Level260, Scope2ProductLevel.Level300, Scope2ProductLevel.MeasurmentWithoutLicence, Scope2ProductLevel.Level303, Scope2ProductLevel.Level320);
                    break;
                case Features.ChangeStopMode:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Change_StopMode, Scope2ProductLevel.Level260, Scope2ProductLevel.Level300, Scope2ProductLevel.MeasurmentWithoutLicence, Scope2ProductLevel.Level303, Scope2ProductLevel.Level320);
                    break;
                case Features.ExportDiadem:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Export_to_DAT_or_TDMS, Scope2ProductLevel.Level320, Scope2ProductLevel.Level323);
                    break;
                case Features.ExportScope:
                    ValidateFeature("Export to SVDX", Scope2ProductLevel.MeasurmentWithoutLicence, Scope2ProductLevel.Level303, Scope2ProductLevel.Level320, Scope2ProductLevel.Level304, Scope2ProductLevel.Level323);
                    break;
                case Features.ExportADS:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Export_to_CSV__Bin_or_Event, Scope2ProductLevel.MeasurmentWithoutLicence, Scope2ProductLevel.Level303, Scope2ProductLevel.Level320, Scope2ProductLevel.Level304, Scope2ProductLevel.Level323);
                    break;
                case Features.ExportNonADSUpTo3Channels:
                    ValidateFeature("Export up to 3 Channels from a non ADS Source to CSV, Bin or Event", Scope2ProductLevel.Level303, Scope2ProductLevel.Level320, Scope2ProductLevel.Level304, Scope2ProductLevel.Level323);
                    break;
                case Features.ExportNonADSMoreThen3Channels:
                    ValidateFeature("Export more then 3 Channels from a non ADS Source to CSV, Bin or Event", Scope2ProductLevel.Level320, Scope2ProductLevel.Level323);
                    break;
                case Features.ExportImages:
                    ValidateFeature("Export Images", Scope2ProductLevel.Level320, Scope2ProductLevel.Level304, Scope2ProductLevel.Level323);
                    break;
                case Features.NewChannel:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Create_new_Channel, Scope2ProductLevel.MeasurmentWithoutLicence, Scope2ProductLevel.Level303, Scope2ProductLevel.Level320, Scope2ProductLevel.Level304, Scope2ProductLevel.Level323);
                    break;
                case Features.Reporting:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Reporting, Scope2ProductLevel.Level320, Scope2ProductLevel.Level323);
                    break;
                case Features.UnitByTerminalValue:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Unit_from_Terminal_Value, Scope2ProductLevel.Level320);
                    break;
                case Features.Detach:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Headless_Mode, Scope2ProductLevel.Level303, Scope2ProductLevel.Level320);
                    break;
                case Features.ReportingControlTool:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Control_Tool, Scope2ProductLevel.Level260, Scope2ProductLevel.Level300, Scope2ProductLevel.Level303, Scope2ProductLevel.Level320, Scope2ProductLevel.Level304, Scope2ProductLevel.Level323);
                    break;
                case Features.Transform:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProjectBase_ValidateFeature_Transform, Scope2ProductLevel.Level320, Scope2ProductLevel.Level323);
                    break;
                case Features.DataTrackEditor:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProjectBase_ValidateFeature_Data_track_editor, Scope2ProductLevel.Level320, Scope2ProductLevel.Level323);
                    break;
                case Features.StartRecord:
                case Features.DataBaseRecord:
                case Features.OPCUARecord:
                case Features.MQTTRecord:
                case Features.IotFileRecord:
                // A false result makes ValidateFeatureInter fall through to its channel-count
                // switch. The right level for these features depends on the project's DataPool,
                // which a static method cannot reach.
                case Features.ImageRecord:
                    // checked with all other limitations
                    return false;
                // Both layer features share one helper that builds the level list. BasicLayer
                // accepts more levels than FullLayer.
                case Features.BasicLayer:
                case Features.FullLayer:
                    ValidateLayerFeature(Feature);
                    break;
                case Features.CommentTemplates:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProjectBase_ValidateFeature_CommentTemplates, Scope2ProductLevel.Level320, Scope2ProductLevel.Level323);
                    break;
                case Features.CommentByTrigger:
                    ValidateFeature(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProjectBase_ValidateFeature_CommentByTrigger, Scope2ProductLevel.Level320, Scope2ProductLevel.Level323);
                    break;
                default:
                    // A Features value without a case raises ApplicationException with the feature
                    // formatted into the message, instead of returning a result.
                    throw new ApplicationException(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Validate_Feature___0___not_possible_, Feature));
            }
            // Reached only when the inner checks raised nothing. For the record features the
            // method returns false above instead.
            return true;
        }

        /// <summary>
        /// FullLayer keeps the default message and ends with {Level320}. BasicLayer switches to the
        /// base message and ends with {Level303, Level320}, because Level303 is added before the
        /// shared Level320.
        /// </summary>
        private static void ValidateLayerFeature(Features features)
        {
            String errorMessage = TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_FullLayer;
            List<Scope2ProductLevel> requiredLevels = new List<Scope2ProductLevel>();
            if (features == Features.BasicLayer)
            {
                errorMessage = TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_BaseLayer;
                requiredLevels.Add(Scope2ProductLevel.Level303);
            }
            requiredLevels.Add(Scope2ProductLevel.Level320);
            ValidateFeature(errorMessage, requiredLevels.ToArray());
        }

        /// <summary>
        /// Checks a feature for this project instance, adding channel-count rules that the static
        /// check leaves out. The virtual modifier lets a derived project change the rules.
        /// </summary>
        internal virtual void ValidateFeatureInter(Features Feature)
        {
            // An ApplicationException from the static check is swallowed, so both a failed check
            // and a false result go on to the switch below.
            try
            {
                // If validation is Ok leave. 
                if (ValidateFeature(Feature))
                    return;
            }
            catch (ApplicationException)
            {
                // Validation not successful, now it gets more exact for specific Features
            }
            // Each record case counts enabled acquisitions of its own kind. More than the limit
            // narrows the allowed levels, while at or below the limit (zero included) the wider
            // list is still checked. When DataPool is null the case breaks and the method returns
            // with no further check.
            switch (Feature)
            {
                case Features.DataBaseRecord:
                    if (this.DataPool != null)
                    {
                        // Variables
                        int noVariables = this.DataPool.SubMember.OfType<DbAcquisition>().Where(a => a.Enabled).Count();
                        // Example: six enabled DbAcquisition entries exceed the limit of 5, so
                        // only Level303 or Level320 pass. Five or fewer also allow Level151,
                        // Level260 and Level300.
                        if (noVariables > 5)
                        {
                            ValidateFeature(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeatureInter_Connect_more_than_X_channels_to_a_TwinCAT_Data_Base_Server, 5), Scope2ProductLevel.Level303, Scope2ProductLevel.Level320);
                            return;
                        }
                        else
                        {
                            ValidateFeature(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeatureInter_Connect_up_to_X_channels_to_a_TwinCAT_Data_Base_Server, 5), Scope2ProductLevel.Level151, Scope2ProductLevel.Level260, Scope2ProductLevel.Level300, Scope2ProductLevel.Level303, Scope2ProductLevel.Level320);
                            return;
                        }
                    }
                    break;
                case Features.OPCUARecord:
                    if (this.DataPool != null)
                    {
                        // Variables
                        int noVariables = this.DataPool.SubMember.OfType<OpcAcquisition>().Where(a => a.Enabled).Count();
                        // OPC UA above five channels allows only Level320. Up to five allows the
                        // same wide list as the database case.
                        if (noVariables > 5)
                        {
                            ValidateFeature(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeatureInter_Connect_more_than_X_channels_to_an_OPC_UA_source_, 5), Scope2ProductLevel.Level320);
                            return;
                        }
                        else 
                        {
                            ValidateFeature(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeatureInter_Connect_up_to_X_channels_to_an_OPC_UA_source_, 5), Scope2ProductLevel.Level151, Scope2ProductLevel.Level260, Scope2ProductLevel.Level300, Scope2ProductLevel.Level303, Scope2ProductLevel.Level320);
                            return;
                        }
                    }
                    break;
                case Features.MQTTRecord:
                    if (this.DataPool != null)
                    {
                        // Variables
                        int noVariables = this.DataPool.SubMember.OfType<MqttAcquisition>().Where(acq => acq.SymbolName != "TimeLine" && acq.Enabled).Count();
                        if (noVariables > 5)
                        {
                            ValidateFeature(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeatureInter_Connect_more_than_X_channels_to_a_MQTT_target_, 5), Scope2ProductLevel.Level320);
                            return;
                        }
                        else
                        {
                            ValidateFeature(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeatureInter_Connect_up_to_X_channels_to_a_MQTT_target_, 5), Scope2ProductLevel.Level303, Scope2ProductLevel.Level320);
                            return;
                        }
                    }
                    break;
                case Features.IotFileRecord:
                    if (this.DataPool != null)
                    {
                        // Variables
                        int noVariables = DataPool.SubMember.OfType<IotFileAcquisition>().Where(acq => (acq.SymbolName != "TimeLine" && acq.Enabled)).Count();
                        // Same rule as MQTT for Analytics files, "TimeLine" excluded. Above five
                        // channels only Level320 passes, otherwise Level303 or Level320.
                        if (noVariables > 5)
                        {
                            ValidateFeature(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeatureInter_Connect_more_than_X_channels_to_an_Analytics_File, 5), Scope2ProductLevel.Level320);
                            return;
                        }
                        else
                        {
                            ValidateFeature(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeatureInter_Connect_up_to_X_channels_to_an_Analytics_File, 5), Scope2ProductLevel.Level303, Scope2ProductLevel.Level320);
                            return;
                        }
                    }
                    break;
                case Features.ImageRecord:
                    if (this._DataPool != null)
                    {
                        // Variables
                        int noVariables = this.DataPool.SubMember.OfType<Acquisition>().Where(acq=>(DataTypeConverter.IsImage(acq.DataType) && acq.Enabled)).Count();
                        if (noVariables > 1)
                        {
                            ValidateFeature(String.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeatureInter_Connect_more_than_X_image_channels, 1), Scope2ProductLevel.Level320);
                            return;
                        }
                        else
                        {
                            ValidateFeature(String.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeatureInter_Connect_up_to_X_image_channels, 1), Scope2ProductLevel.Level303, Scope2ProductLevel.Level320);
                            return;
                        }
                    }
                    break;
                // Any feature that reaches this switch without a case, either after failing or
                // after a false static result, ends in the "not possible" ApplicationException.
                default:
                    throw new ApplicationException(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.ScopeProject_ValidateFeature_Validate_Feature___0___not_possible_, Feature));
            }
        }

        /// <summary>
        /// method checks the (Project) Product level.
        /// </summary>
        /// <param name="Feature">Featuretype, which is requested to run</param>
        /// <returns>true if feature is accessible</returns>
        public static bool TryValidateFeature(Features Feature)
        {
            try
            {
                // The bool from ValidateFeature is not used here. The result becomes false only
                // when an InvalidProductLevelException is caught, and any other exception
                // propagates.
                ValidateFeature(Feature);
                return true;
            }
            catch (InvalidProductLevelException)
            {
                return false;
            }
        }

        internal bool TryValidateFeatureInter(Features Feature)
        {
            try
            {
                // Same pattern for the instance check: only an InvalidProductLevelException is
                // turned into false.
                ValidateFeatureInter(Feature);
                return true;
            }
            catch (InvalidProductLevelException)
            {
                return false;
            }
        }

        /// <summary>
        /// method checks the (Project)Product Level on Target or ProductLevel( if TwinCAT Project) (not on Scope Server Target)
        /// </summary>
        /// <param name="FeatureName">Name of required Feature</param>
        /// <param name="requiredLevels">required productlevels</param>
        internal static void ValidateFeature(string FeatureName, params Scope2ProductLevel[] requiredLevels)
        {
            // Gets the current level, reusing the cached one when it already matches the list,
            // then passes the level and the list to the three-argument overload.
            Scope2ProductLevel productLevelResult = SetProductLevel(requiredLevels);
            ValidateFeature(FeatureName, productLevelResult, requiredLevels);
        }

        /// <summary>
        /// method checks the (Project) Product Level on Target or ProductLevel( if TwinCAT Project)(not on Scope Server Target)
        /// </summary>
        /// <param name="requiredLevels">required product Levels</param>
        /// <returns>true if feature is accessible</returns>
        internal static bool TryValidateFeature(params Scope2ProductLevel[] requiredLevels)
        {
            // Unlike the throwing overload, this only tests whether the level is in the list. An
            // UnkownProductVersionException from rebuilding the level is not caught here.
            Scope2ProductLevel productLevelResult = SetProductLevel(requiredLevels);
            foreach (Scope2ProductLevel level in requiredLevels)
            {
                if (level == productLevelResult)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// method checks the ScopeServer Product Level on Target
        /// </summary>
        /// <param name="FeatureName">Name of required Feature</param>
        /// <param name="requiredLevels">required productlevels</param>
        internal static void ValidateFeature(string FeatureName, params ScopeServerProductLevel[] requiredLevels)
        {
            // The server level is reloaded when it is zero, meaning not yet set, or when it is not
            // in the list. A level that is set and accepted is used without asking the license
            // service again.
            if ((ushort)ServerProductLevel == 0 || !requiredLevels.Contains(ServerProductLevel))
            {
                SetScopeServerProductLevel();
            }
            ValidateFeature(FeatureName, ServerProductLevel, requiredLevels);
        }

        /// <summary>
        /// method checks the ScopeServer Product Level on Target
        /// </summary>
        /// <param name="requiredLevels">required productlevels</param>
        /// <returns>true if feature is accessible</returns>
        internal static bool TryValidateFeature(params ScopeServerProductLevel[] requiredLevels)
        {
            // Uses the same refresh rule as the server ValidateFeature. A level that is still not
            // listed after the reload returns false.
            if ((ushort)ServerProductLevel == 0 || !requiredLevels.Contains(ServerProductLevel))
            {
                SetScopeServerProductLevel();
            }
            foreach (ScopeServerProductLevel level in requiredLevels)
            {
                if (level == ServerProductLevel)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Cache shortcut: a nonzero productLevel that is in the list is returned at once. For
        /// example, a cached Level320 checked against {Level320, Level323} skips the reload, while
        /// a cached Level303 checked against {Level320} forces a full rebuild, which may still give
        /// Level303.
        /// </summary>
        private static Scope2ProductLevel SetProductLevel(Scope2ProductLevel[] requiredLevels)
        {
            Scope2ProductLevel tempProductLevel;
            // avoid calling SetProductLevel() if the lvl is set and valid
            if ((tempProductLevel = productLevel) != (ushort)0 && requiredLevels.Contains(tempProductLevel))
            {
                return tempProductLevel;
            }
            return SetProductLevel();
        }
        private static Scope2ProductLevel SetProductLevel()
        {
            // The rebuild and the read of its result happen under one lock, so two callers cannot
            // both be resetting productLevel at the same time.
            lock (productLevelLock)
            {
                _SetProductLevel();
                return productLevel;
            }
        }

        private static void _SetProductLevel()
        {
            // Resets the level before the license lookup, so a run that finds no license ends at
            // NONE rather than keeping an older value.
            productLevel = Scope2ProductLevel.NONE;
            // Unlike the ControlIntegration case, this version does not count the export tool
            // product name as a full Scope host.
            isFullScopeChild = PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.ProductName == TC3ScopeViewProductName || Process.GetCurrentProcess().ProcessName.ToLower().StartsWith(MSVisualStudioProcessName) || Process.GetCurrentProcess().ProcessName.ToLower().StartsWith(TcXaeShellProcessName);
            // Load license levels if not running as Scope View or Scope Server
            if (PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.ProductName != TC3ScopeViewProductName && PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.ProductName != TC3ScopeServerProductName)
            {
                // The function-license table is pushed to the application info service only when
                // the product is neither Scope View nor Scope Server.
                List<FunctionLicenseInfo> licenseFunctions = new List<FunctionLicenseInfo>(ScopeFunctionLicenseInfos);
                PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.SetLicenseLevels(licenseFunctions);
            }

            // The license service is always used, even in Measurement and visual studio
            TwinCAT.Services.LicenseServiceTc3 service = PlugInFramework.SingletonPlugIn<TwinCAT.Services.LicenseServiceTc3>.Instance;
            // We introduced caching to avoid continuous license checks, but we need to trigger a license check here.
            service.ReloadLicenses();
            // Looks up two license entries by function key. A missing service or missing entry
            // gives null instead of an exception.
            ILicenseInfo tc3SvLicense = service?.LicenseInfos?.FirstOrDefault(li => li.FunctionKey == "TE1302");
            ILicenseInfo hmiSvLicense = service?.LicenseInfos?.FirstOrDefault(li => li.FunctionKey == "TE1301");

            // When neither entry exists the level stays NONE. If one exists but is not valid, the
            // level is at least MeasurmentWithoutLicence.
            if (tc3SvLicense == null && hmiSvLicense == null)
            {
                productLevel = Scope2ProductLevel.NONE;
            }
            else
            {
                productLevel = Scope2ProductLevel.MeasurmentWithoutLicence;
                if (tc3SvLicense?.IsValid == true)
                {
                    // A valid tc3SvLicense takes precedence: Level 596 maps to Level304 and any
                    // other level to Level323. The hmiSvLicense is then not examined.
                    if (tc3SvLicense.Level == 596)
                    {
                        // Standard
                        productLevel = Scope2ProductLevel.Level304;
                    }
                    else
                    {
                        // Performance
                        productLevel = Scope2ProductLevel.Level323;
                    }
                }
                else
                {
                    // Checked only when tc3SvLicense is missing or not valid. Level 596 maps to
                    // Level303 and any other level to Level320.
                    if (hmiSvLicense?.IsValid == true)
                    {
                        if (hmiSvLicense.Level == 596)
                        {
                            // Standard
                            productLevel = Scope2ProductLevel.Level303;
                        }
                        else
                        {
                            // Performance
                            productLevel = Scope2ProductLevel.Level320;
                        }
                    }
                    // fallback to device licence (for backwards compat), but only if ValidationMode is ValidationModeHmiScope
                    else if (ValidationMode == ValidationModeHmiScope)
                    {
                        // Fallback used only when hmiSvLicense is not valid and ValidationMode
                        // equals ValidationModeHmiScope. It maps 596 and other levels the same way
                        // as the hmi license.
                        ILicenseInfo tf2300License = service?.LicenseInfos?.FirstOrDefault(li => li.FunctionKey == "TF2300");
                        if (tf2300License?.IsValid == true)
                        {
                            if (tf2300License.Level == 596)
                            {
                                // Standard
                                productLevel = Scope2ProductLevel.Level303;
                            }
                            else
                            {
                                // Performance
                                productLevel = Scope2ProductLevel.Level320;
                            }
                        }
                    }
                }
            }
            // special test environment for TestFramework
            if (AppDomain.CurrentDomain.FriendlyName.Contains("UnitTestAdapter: Running test") || AppDomain.CurrentDomain.FriendlyName.Contains("TestSourceHost: Enumerating source") || AppDomain.CurrentDomain.FriendlyName.Contains("XUnit.TwinCAT.Measurement.Scope"))
            {

                // Inside the listed test hosts, TestMode replaces whatever the licenses gave.
                // "LongTermRecord" gives Level303, "BaseTests" gives MeasurmentWithoutLicence, and
                // any other value gives Level320.
                switch (TestMode)
                {
                    case "LongTermRecord":
                        {
                            productLevel = Scope2ProductLevel.Level303;
                            break;
                        }
                    case "BaseTests":
                        {
                            productLevel = Scope2ProductLevel.MeasurmentWithoutLicence;
                            break;
                        }
                    default:
                        {
                            productLevel = Scope2ProductLevel.Level320;
                            break;
                        }
                }
            }
            // A level that ends as numeric zero is reported as an UnkownProductVersionException.
            // The exception leaves productLevel at that value, so the next call rebuilds it again.
            if ((ushort)productLevel == 0)
            {
                throw new UnkownProductVersionException();
            }
        }

        /// <summary>
        /// Always pushes the function-license table and reloads licenses before reading them. It
        /// writes the static ServerProductLevel without taking productLevelLock.
        /// </summary>
        private static void SetScopeServerProductLevel()
        {
            List<FunctionLicenseInfo> licenseFunctions = new List<FunctionLicenseInfo>(ScopeFunctionLicenseInfos);
            PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.SetLicenseLevels(licenseFunctions);

            LicenseServiceTc3 service = PlugInFramework.SingletonPlugIn<LicenseServiceTc3>.Instance;
            service.ReloadLicenses();
            // Only a license list with exactly one entry, and that entry valid, gives a server
            // level. For example, two valid entries lead to NONE.
            if (service.LicenseInfos != null && service.LicenseInfos.Length == 1 && service.LicenseInfos[0].IsValid)
            {
                if (service.LicenseInfos[0].Level == 596)
                {
                    // Standard
                    ServerProductLevel = ScopeServerProductLevel.BASE;
                }
                else
                {
                    // Performance
                    ServerProductLevel = ScopeServerProductLevel.TC3_SERVER;
                }
            }
            else {
                // Covers a null list, an empty list, more than one entry, or a single invalid
                // entry.
                ServerProductLevel = ScopeServerProductLevel.NONE;
            }
        }
    }
}
