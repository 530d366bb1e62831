/*
 * Edits the mechanical load of one inverter channel and shows the velocity controller gains that
 * depend on it. The load's inertia or mass, maximum torque or force and maximum speed are each
 * edited through a complex editor bound to a drive parameter. The view model can also suggest and
 * apply new Kp/Tn values, jump to the advanced tuning page, and open an inertia calculator dialog.
 * Init stores the channel, InitResetEditors stores the TwinCAT logic and load and rebuilds the
 * editors, and RefreshView refreshes them. ParaViewExColl has to be read once after Init, while
 * the channel is known, before RefreshView or the recalculation can refresh the velocity
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerUI.Views;
using System.Text.RegularExpressions;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
  public class LoadMechanicsViewModel : DMBaseViewModel
  {
    /// <summary>
    /// Chains to the main constructor with no parent view model.
    /// </summary>
    public LoadMechanicsViewModel()
      : this(null)
    {}

    public LoadMechanicsViewModel(DMBaseViewModel parentVM)
      : base(parentVM)
    {
      // The command parameter is ignored; each command only awaits its private task.
      GoToAdvancedTuningPageCommand = new RelayCommand(async p => await GoToAdvancedTuningPage());
      CalculateInertiaCommand = new RelayCommand(async p => await OpenInertiaCalcDialoge());
    }

    public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
    {
      base.Init(driveLogic, idrvTree);

      // drvChannel is set only when the tree node is an inverter channel; otherwise it keeps its
      // previous value, and ParaViewExColl builds nothing while it is null.
      if (idrvTree is DMInverterChannelType)
        drvChannel = idrvTree as DMInverterChannelType;
    }

    /// <summary>
    /// localTcLogic and curLoad are assigned only by InitResetEditors, and each handler below
    /// checks them before use.
    /// </summary>
    private TwinCATLogic localTcLogic;
    private DMInverterChannelType drvChannel;
    private InverterChannelTypeBlockLoad curLoad;

    /// <summary>
    /// Created on first read; InitResetEditors clears and refills it, and RefreshView walks it.
    /// </summary>
    public ObservableCollection<DMComplexEditorViewModel> DMComplexEditors
    {
      get
      {
        if (dmComplexEditors == null)
        {
          dmComplexEditors = new ObservableCollection<DMComplexEditorViewModel>();
        }
        return dmComplexEditors;
      }
    }

    private ObservableCollection<DMComplexEditorViewModel> dmComplexEditors;

    DMParaViewModelExCollector paraViewExColl;

    /// <summary>
    /// Built once, on the first read after drvChannel is known, holding the channel's
    /// VelocityControl_Kp and VelocityControl_Tn parameters, which are also kept in VCtrlKp and
    /// VCtrlTn; later reads return the same collector even if the channel changes.
    /// </summary>
    public DMParaViewModelExCollector ParaViewExColl
    {
      get
      {
        if (paraViewExColl == null && drvChannel != null)
        {
          paraViewExColl = new DMParaViewModelExCollector();
          paraViewExColl.AddParaViewModelEx(VCtrlKp = new ParaViewModelEx
            ("VelocityControl_Kp", drvChannel.ChnId, 0, false, false) { DisplayName = Strings.Kp });
          paraViewExColl.AddParaViewModelEx(VCtrlTn = new ParaViewModelEx
            ("VelocityControl_Tn", drvChannel.ChnId, 0, false, false) { DisplayName = Strings.Tn });
        }
        return paraViewExColl;
      }
    }

    /// <summary>
    /// Notifies IsInertiaCalcSupported, refreshes each editor's display value and actual/set
    /// comparison, then updates the velocity controller section; any exception is swallowed and
    /// turns the result into false.
    /// </summary>
    public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
    {
      try
      {
        RaisePropertyChanged("IsInertiaCalcSupported");

        foreach (var editor in DMComplexEditors)
        {
          await editor.RefreshDisplayValue();
          await editor.RefreshIsActSetValueNotSame();
          editor.RaisePropertyChanged("EditorInfo");
        }

        // Only an EL74xx helper can hide the velocity parameters; with any other helper the flag
        // keeps its value, which starts as true.
        if (localTcLogic != null && localTcLogic.TcDriveHelper is EL74xxTcHelper)
        {
          var blcmType = ((EL74xxTcHelper)localTcLogic.TcDriveHelper).GetBLDCCommutationType(DrvTree);

          // The velocity parameters are shown only for INTERNAL or FOLLOWING_ERROR commutation.
          ShouldShowVCtrlParas =
            blcmType == EL74xxTcHelper.BLDCCommutationType.INTERNAL ||
              blcmType == EL74xxTcHelper.BLDCCommutationType.FOLLOWING_ERROR;
        }

        if (shouldShowVCtrlParas)
        {
          // Reloads Kp and Tn before RefreshRecalVCtrlKpTn compares them with the suggestion, so
          // the comparison uses current set values.
          await paraViewExColl.RefreshView(TcDMRefreshMode.Normal);

          RefreshRecalVCtrlKpTn();
        }

        return true;
      }
      catch { }

      return false;
    }

    /// <summary>
    /// Prefixes J for a rotary load and M for a linear one, so a rotary load whose editor shows 0.5
    /// gives "J: 0.5 " followed by the editor's unit; null while there is no load or no load
    /// editor.
    /// </summary>
    public string Summary
    {
      get
      {
        if (curLoad != null)
        {
          var loadTypeLable = (curLoad.IsMotorRotary) ? "J" : "M";
          if (maxAppLoadInertiaMassEditor != null)
          {
            return $"{loadTypeLable}: {maxAppLoadInertiaMassEditor.DisplayValue} {maxAppLoadInertiaMassEditor.CurrentDisplayUnit}";
          }
        }
        return null;
      }
    }

    #region Velocity controller

    /// <summary>
    /// Starts as true so the velocity parameters are visible until RefreshView decides otherwise.
    /// </summary>
    private bool shouldShowVCtrlParas = true;

    public bool ShouldShowVCtrlParas
    {
      get
      {
        return this.shouldShowVCtrlParas;
      }
      set
      {
        SetProperty(ref shouldShowVCtrlParas, value);
      }
    }

    public ParaViewModelEx VCtrlKp
    {
      get; private set;
    }

    public ParaViewModelEx VCtrlTn
    {
      get; private set;
    }

    #region Recal

    public ICommand RecalVCtrlKpTnCommand
    {
      get
      {
        if (recalVCtrlKpTnCommand == null)
        {
          recalVCtrlKpTnCommand = new RelayCommand(async p => await RecalVCtrlKpTn());
        }
        return recalVCtrlKpTnCommand;
      }
    }

    private ICommand recalVCtrlKpTnCommand;

    /// <summary>
    /// Takes the channel block id from the load's parent (0 when the parent is not a
    /// DMInverterChannelTypeBlock) and lets the logic recalculate Kp/Tn. It then reloads the
    /// parameters and recomputes the suggestion, which collapses the button once the set values
    /// match. Exceptions are swallowed.
    /// </summary>
    private async Task RecalVCtrlKpTn()
    {
      try
      {
        if (localTcLogic != null && curLoad != null)
        {
          DMInverterChannelTypeBlock chnBlk = curLoad.Parent as DMInverterChannelTypeBlock;
          localTcLogic.RecalVCtrlKpTn(drvChannel, (chnBlk == null) ? 0 : chnBlk.Id);
          await paraViewExColl.RefreshView(TcDMRefreshMode.Normal);
          RefreshRecalVCtrlKpTn();
        }
      }
      catch { }
    }

    private Visibility recalVCtrlKpTnVisibility = Visibility.Collapsed;
    public Visibility RecalVCtrlKpTnVisibility
    {
      get
      {
        return recalVCtrlKpTnVisibility;
      }
      set
      {
        // Showing the recalculation hint also expands the Kp/Tn section if it is collapsed;
        // collapsing the hint leaves the section as it is.
        if (SetProperty(ref recalVCtrlKpTnVisibility, value) &&
          recalVCtrlKpTnVisibility == Visibility.Visible && !isVCtrlKpTnVisible)
        {
          IsVCtrlKpTnVisible = true;
        }
      }
    }

    public bool IsVCtrlKpTnVisible
    {
      get
      {
        return isVCtrlKpTnVisible;
      }
      set
      {
        SetProperty(ref isVCtrlKpTnVisible, value);
      }
    }
    private bool isVCtrlKpTnVisible;

    public string RecalVCtrlKpTnInfo
    {
      get
      {
        return recalVCtrlKpTnInfo;
      }
      set
      {
        SetProperty(ref recalVCtrlKpTnInfo, value);
      }
    }
    private string recalVCtrlKpTnInfo;

    /// <summary>
    /// Computes the suggested Kp/Tn for the current load and shows the recalculation hint when
    /// either differs from the set value. The comparison is textual: each suggestion is formatted
    /// with the logic's current culture and compared with the SetValue string, so 0.25 formatted as
    /// "0.25" against a set value "0.250" counts as different.
    /// </summary>
    private void RefreshRecalVCtrlKpTn()
    {
      try
      {
        // Without a load or its parent, nothing changes and the hint keeps its previous visibility
        // and text.
        if (curLoad != null && curLoad.Parent != null)
        {
          DMInverterChannelTypeBlock chnBlk = curLoad.Parent as DMInverterChannelTypeBlock;
          float suggestKp = 0;
          float suggestTn = 0;
          // A suggestion is used only when both set values exist and SuggestVCtrlKpTn returns
          // true; any other case hides the hint and clears its text.
          if (localTcLogic != null && VCtrlKp != null && VCtrlKp.SetValue != null &&
            VCtrlTn != null && VCtrlTn.SetValue != null &&
            localTcLogic.SuggestVCtrlKpTn(drvChannel, (chnBlk == null) ? 0 : chnBlk.Id, ref suggestKp, ref suggestTn))
          {
            string suggestKpStr = suggestKp.ToString(localTcLogic.CurrentCulture);
            string vCtrlKpUnitStr = VCtrlKp.DisplayUnit;
            string suggestTnStr = suggestTn.ToString(localTcLogic.CurrentCulture);
            string vCtrlTnUnitStr = VCtrlTn.DisplayUnit;
            RecalVCtrlKpTnVisibility = (suggestKpStr != VCtrlKp.SetValue || suggestTnStr != VCtrlTn.SetValue) ?
              Visibility.Visible : Visibility.Collapsed;

            // The first line is the intro text, followed by the load explanation and one line each
            // for Kp and Tn with their display units.
            StringBuilder info = new StringBuilder(Strings.The_velocity_control_parameter);
            info.AppendLine();
            info.AppendLine(Strings.Based_on_the_given_load_inerti);
            info.AppendLine(string.Format("Kp: {0} {1}", suggestKpStr, vCtrlKpUnitStr));
            info.AppendLine(string.Format("Tn: {0} {1}", suggestTnStr, vCtrlTnUnitStr));
            RecalVCtrlKpTnInfo = info.ToString();
          }
          else
          {
            RecalVCtrlKpTnVisibility = Visibility.Collapsed;
            RecalVCtrlKpTnInfo = null;
          }
        }
      }
      catch (Exception err)
      {
        // Errors are reported, not rethrown.
        WriteReport(err);
      }
    }
    #endregion // Recal
    #endregion // Velocity controller

    #region MaxAppLoad...

    public DMComplexEditorViewModel MaxAppLoadInertiaMassEditor
    {
      get
      {
        return maxAppLoadInertiaMassEditor;
      }
    }
    /// <summary>
    /// Holds the editor created by the last InitResetEditors call; if a new load has no such
    /// definition, the field keeps the previous editor although it is no longer in
    /// DMComplexEditors.
    /// </summary>
    private DMComplexEditorViewModel maxAppLoadInertiaMassEditor;

    public DMComplexEditorViewModel MaxAppTorqueForceEditor
    {
      get
      {
        return maxAppTorqueForceEditor;
      }
    }
    private DMComplexEditorViewModel maxAppTorqueForceEditor;

    public DMComplexEditorViewModel MaxAppSpeedEditor
    {
      get
      {
        return maxAppSpeedEditor;
      }
    }
    private DMComplexEditorViewModel maxAppSpeedEditor;

    /// <summary>
    /// Stores the logic and load even when they are null, but rebuilds only when both are set. Up
    /// to three editors are built in a fixed order (inertia/mass, torque/force, speed), each only
    /// if the load defines that parameter, and all share one offline parameter list. Exceptions are
    /// swallowed.
    /// </summary>
    public void InitResetEditors(TwinCATLogic tcLogic, InverterChannelTypeBlockLoad load)
    {
      localTcLogic = tcLogic;
      curLoad = load;
      try
      {
        if (tcLogic != null && curLoad != null)
        {
          foreach (var editor in DMComplexEditors)
          {
            // Handlers come off before Clear, so discarded editors and their parameter tags no
            // longer change the parent's selection or the startup list.
            editor.PropertyChanged -= editor_PropertyChanged;
            if (editor.Tags != null)
            {
              foreach (object atag in editor.Tags)
              {
                if (atag is ObservableObject)
                {
                  ((ObservableObject)atag).PropertyChanged -= tag_PropertyChanged;
                }
              }
            }
          }

          DMComplexEditors.Clear();
          var _parameters = tcLogic.GetOfflineParameterlist();
          ParameterDefinition paraDef = curLoad.GetParameterDefinition("LoadInertiaMass");
          if (paraDef != null)
          {
            DMComplexEditors.Add(maxAppLoadInertiaMassEditor = NewEditor(paraDef, _parameters));
            // The description follows the motion type: inertia for a rotary motor, mass for a
            // linear one.
            maxAppLoadInertiaMassEditor.Description = (curLoad.IsMotorRotary) ? Strings.Load_inertia_reflected_on_moto : Strings.Load_mass_reflected_on_motor_s;
            RaisePropertyChanged("MaxAppLoadInertiaMassEditor");
          }

          paraDef = curLoad.GetParameterDefinition("MaxApplicationTorqueForce");
          if (paraDef != null)
          {
            DMComplexEditors.Add(maxAppTorqueForceEditor = NewEditor(paraDef, _parameters));
            maxAppTorqueForceEditor.Description = (curLoad.IsMotorRotary) ? Strings.Mechanical_torque_limit_on_motor : Strings.Mechanical_force_limit_on_motor;
            RaisePropertyChanged("MaxAppTorqueForceEditor");
          }

          paraDef = curLoad.GetParameterDefinition("MaxApplicationSpeed");
          if (paraDef != null)
          {
            DMComplexEditors.Add(maxAppSpeedEditor = NewEditor(paraDef, _parameters));
            maxAppSpeedEditor.Description = Strings.Mechanical_speed_limit_on_motor;
            RaisePropertyChanged("MaxAppSpeedEditor");
          }
        }
      }
      catch (Exception) { }
    }

    /// <summary>
    /// Wires the editor's callbacks: reading uses UpdateLoadValue, writing uses SetLoadValue,
    /// Ctrl+Enter runs Download, and the comparison runs UploadAndCompare. If a matching drive
    /// parameter is found, it becomes the editor's only tag and its selected tag, and changes to
    /// its SetValue reach tag_PropertyChanged.
    /// </summary>
    private DMComplexEditorViewModel NewEditor(ParameterDefinition paradef, List<ParaData> _parameters)
    {
      var editor = new DMComplexEditorViewModel(paradef.unit)
      {
        Name = paradef.propertyName,
      };
      editor.GetSIValueCallBack = UpdateLoadValue;
      editor.SetSIValueCallBack = SetLoadValue;
      editor.CtrlEnterKeyPressedCallBack = Download;

      ParaData paraData = null;
      if (paradef.propertyName == "LoadInertiaMass")
      {
        // When the root drive's product revision matches the DriveLogic.AX5xxx pattern, the load
        // inertia/mass editor is bound to LoadInertia or LoadMass, depending on the motion type,
        // rather than to a parameter of the same name.
        if (Regex.IsMatch(drvChannel.GetRootDMDrive().ProductRevision, DriveLogic.AX5xxx))
        {
          if (curLoad != null && localTcLogic != null)
          {
            paraData = (curLoad.IsMotorRotary) ? localTcLogic.GetParamterPerDMPropName(drvChannel, _parameters, "LoadInertia") :
              localTcLogic.GetParamterPerDMPropName(drvChannel, _parameters, "LoadMass");
          }
        }
        else
        {
          paraData = (localTcLogic != null) ?
            localTcLogic.GetParamterPerDMPropName(drvChannel, _parameters, paradef.propertyName) : null;
        }
      }
      else
      {
        paraData = (localTcLogic != null) ?
          localTcLogic.GetParamterPerDMPropName(drvChannel, _parameters, paradef.propertyName) : null;
      }

      if (paraData != null)
      {
        ParaViewModel paraVM = new ParaViewModel(paraData, drvChannel.ChnId, true);
        paraVM.PropertyChanged += tag_PropertyChanged;
        editor.Tags = new List<object>() { paraVM };
        editor.SelectedTag = paraVM;
      }

      editor.CompareActSetValueCallBack = UploadAndCompare;
      editor.PropertyChanged += editor_PropertyChanged;

      return editor;
    }

    /// <summary>
    /// When an editor's value gains focus, its tags become the parent's selectable objects and its
    /// selected tag the parent's selection; losing focus does nothing.
    /// </summary>
    private void editor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (sender is DMComplexEditorViewModel)
      {
        var editor = (DMComplexEditorViewModel)sender;
        if (e.PropertyName == "IsValueGotFocus" && editor.IsValueGotFocus)
        {
          ParentVM.SelectableObjs = (editor.Tags != null) ? editor.Tags.ToArray() : null;
          ParentVM.SelectedObj = editor.SelectedTag;
          ParentVM.NotifySelectedObjChanged();
        }
      }
    }

    /// <summary>
    /// A changed SetValue on a parameter tag puts that parameter on the drive's startup list and
    /// refreshes the CRC where the logic supports it. It then reruns RefreshView so the editors and
    /// Kp/Tn suggestion follow.
    /// </summary>
    private async void tag_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (sender is ParaViewModel)
      {
        var paraVM = sender as ParaViewModel;
        if (e.PropertyName == "SetValue")
        {
          var supportsCrc = localTcLogic != null && localTcLogic.CanRefreshCRC();
          ParentVM.DrvLogic.AddToStartuplist(paraVM.ChannelId,
            ParentVM.TcLogic, paraVM.ParaData);
          if (supportsCrc)
          {
            localTcLogic.RefreshCRC();
          }
          await RefreshView();
        }
      }
    }

    /// <summary>
    /// Lets the logic copy the drive's set value into the load parameter named like the editor,
    /// then reads it back from the load; null when the logic or load is missing.
    /// </summary>
    private async Task<double?> UpdateLoadValue(DMComplexEditorViewModel editor)
    {
      if (localTcLogic != null && curLoad != null)
      {
        await localTcLogic.TryUpdateDMParaWithDrivePara(drvChannel, curLoad, editor.Name, WhichValue.SetValue);
        return curLoad.GetParameter(editor.Name);
      }

      return null;
    }

    /// <summary>
    /// Writes an SI value through the logic first. A null result means the logic handled no drive
    /// parameter, so the value is stored on the load object alone and the method returns false.
    /// Otherwise it returns the result's validity. Afterwards it clears a parameter selection on
    /// the parent and triggers dependent refreshes.
    /// </summary>
    private async Task<bool> SetLoadValue(DMComplexEditorViewModel editor, double dSetVal)
    {
      bool ret = false;
      if (localTcLogic != null && curLoad != null)
      {
        var vresult = localTcLogic.TrySetDriveManagerParameter(drvChannel, curLoad, editor.Name, dSetVal);
        if (vresult == null)
        {
          // The return value stays false on this path, so OpenInertiaCalcDialoge skips its
          // follow-up refreshes even though the load was updated.
          curLoad.SetObjectParameter(editor.Name, dSetVal);
        }
        else
        {
          ret = vresult.IsValid;
        }

        if (ParentVM.SelectedObj != null && ParentVM.SelectedObj is ParaViewModel)
        {
          ParentVM.SelectedObj = null;
          ParentVM.SelectableObjs = null;
        }

        // A new inertia or mass changes the suggested Kp/Tn; a new speed limit is passed on to the
        // parent's NC-related view when the parent implements IShouldRefreshNCView.
        if (editor == MaxAppLoadInertiaMassEditor)
        {
          RefreshRecalVCtrlKpTn();
        }
        else if (editor == MaxAppSpeedEditor && ParentVM != null && ParentVM is IShouldRefreshNCView)
        {
          await ((IShouldRefreshNCView)ParentVM).RefreshNCRlatedView();
        }
      }

      return await Task.FromResult<bool>(ret);
    }

    /// <summary>
    /// Sends the ParaData of every parameter tag to the channel in one call, then recompares actual
    /// and set values so the editor's mismatch mark is current.
    /// </summary>
    private async Task Download(DMComplexEditorViewModel editor)
    {
      if (editor != null && editor.Tags != null)
      {
        List<ParaData> toDownload = new List<ParaData>();
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(Strings.Download_the_following_parameter);
        foreach (var target in editor.Tags)
        {
          if (target is ParaViewModel)
          {
            var paraVM = target as ParaViewModel;
            toDownload.Add(paraVM.ParaData);
            sb.AppendLine($"{paraVM.Index}: {paraVM.Name} with value {paraVM.SetValue} {paraVM.Unit}");
          }
        }

        await localTcLogic.DownloadParameters(toDownload, drvChannel.ChnId);
        await editor.RefreshIsActSetValueNotSame();
      }
    }

    /// <summary>
    /// Reads the actual values of all parameter tags in one call, notifies ActValue on each, and
    /// returns true if any tag's actual value differs from its set value. Once a difference is
    /// found it stays true while the remaining tags are still notified. The result is false when
    /// the editor or its tags are null.
    /// </summary>
    private async Task<bool> UploadAndCompare(DMComplexEditorViewModel editor)
    {
      bool isNotSame = false;
      if (editor != null)
      {
        List<ParaData> toUpdate = new List<ParaData>();
        if (editor.Tags != null)
        {
          foreach (var target in editor.Tags)
          {
            if (target is ParaViewModel)
            {
              var paraVM = target as ParaViewModel;
              toUpdate.Add(paraVM.ParaData);
            }
          }

          await localTcLogic.UpdateActValues(toUpdate, drvChannel.ChnId);
          foreach (var target in editor.Tags)
          {
            if (target is ParaViewModel)
            {
              var paraVM = target as ParaViewModel;
              paraVM.RaisePropertyChanged("ActValue");

              if (!isNotSame)
              {
                isNotSame = paraVM.IsActSetValueNotSame;
              }
            }
          }
        }
      }

      return isNotSame;
    }
    #endregion // MaxAppLoad...

    #region Advanced tuning page
    /// <summary>
    /// Evaluated on every read against a fresh offline parameter list; false without TcLogic.
    /// </summary>
    public bool IsAdvancedTuningSupported
    {
      get
      {
        if (TcLogic == null)
        {
          return false;
        }
        var parametersOfflist = TcLogic.GetOfflineParameterlist();
        return TcLogic.IsAdvancedTuningSupported(DrvTree, parametersOfflist);
      }
    }

    public ICommand GoToAdvancedTuningPageCommand
    {
      get; private set;
    }

    /// <summary>
    /// Climbs ParentVM to the topmost view model and acts only if that is an
    /// InverterChnPageViewModel with a TuneDriveViewModel page that contains an
    /// AdvancedTuningViewModel page; otherwise nothing happens.
    /// </summary>
    private async Task GoToAdvancedTuningPage()
    {
      DMBaseViewModel root = this;

      while (root != null && root.ParentVM != null)
        root = root.ParentVM;

      if (root != null && root is InverterChnPageViewModel)
      {
        var pageVM = (InverterChnPageViewModel)root;

        var tuneDrvVM = pageVM.PageViewModels.FirstOrDefault(p => p is TuneDriveViewModel) as DMBaseWithPagesViewModel;
        if (tuneDrvVM != null)
        {
          var advTuningVM = tuneDrvVM.PageViewModels.FirstOrDefault(p => p is AdvancedTuningViewModel) as DMBaseViewModel;
          if (advTuningVM != null)
          {
            // The inner page is switched before the outer one, so the tuning page already shows
            // advanced tuning when it becomes current, and one refresh of the outer page covers
            // both.
            tuneDrvVM.CurrentPageViewModel = advTuningVM;
            pageVM.CurrentPageViewModel = tuneDrvVM;
            await pageVM.RefreshView();
          }
        }
      }
    }

    #endregion // Advanced tuning page
    #region Inertia calculation
    public ICommand CalculateInertiaCommand
    {
      get; private set;
    }

    /// <summary>
    /// Shows the inertia calculator as a modal window centred on the main window; ShowDialog blocks
    /// until it closes. Only a true DialogResult writes the computed SI total through SetLoadValue.
    /// Only when that write returns true are the parent and the feedback 2 settings page refreshed
    /// and the drive data marked dirty. Errors are reported.
    /// </summary>
    private async Task OpenInertiaCalcDialoge()
    {
      try
      {
        var vm = new InertiaMassViewModel(this, TcLogic, drvChannel, curLoad);
        Window dialog = new Window();
        var vue = new InertiaMassView();
        vue.DataContext = vm;
        dialog.Content = vue;
        dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
        dialog.Title = Strings.Calculate_total_inertia;
        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        dialog.Owner = System.Windows.Application.Current.MainWindow;
        vm.SelfAsDialog = dialog;
        dialog.ShowDialog();

        if (dialog.DialogResult.HasValue)
        {
          if (dialog.DialogResult.Value == true)
          {
            double totalInertia = vm.calcTotalInertiaMassSI();
            if (await SetLoadValue(MaxAppLoadInertiaMassEditor, totalInertia))
            {
              await ParentVM.RefreshView();

              // Trigger refreshing feedback2
              var feedback2Blk = ((ParentVM != null) ? ParentVM.LookupTargetParentVM(typeof(BasicSettingsViewModel)) : null) as BasicSettingsViewModel;
              if (feedback2Blk != null)
              {
                var feedabck2Vm = feedback2Blk.BasicSettingPageViewModels.FirstOrDefault(p => p is Feedback2SettingViewModel) as BasicSettingBaseViewModel;
                if (feedabck2Vm != null)
                {
                  await feedabck2Vm.RefreshView();
                }
              }

              DrvData.SetDirty();
            }
          }
        }
      }
      catch (Exception err)
      {
        WriteReport(err);
      }
    }

    /// <summary>
    /// True only for a rotary load that is not limited to linear moves, false without a load;
    /// RefreshView raises its change notification.
    /// </summary>
    public bool IsInertiaCalcSupported
    {
      get
      {
        if (curLoad == null)
        {
          return false;
        }
        return curLoad.IsMotorRotary && !curLoad.IsOnlyLinearMoveAllowed;
      }
    }
    #endregion // Inertia calculation
  }
}
