/*
 * Presents one safety function under its parent safety-setting view model and exposes its
 * parameters as a list of editor view models. A wrapper pairs the function with the parent's
 * settings; its current parameter block decides which editors exist, one per parameter. Editors
 * read and write values through callbacks that go back into the wrapper. After each write, the
 * editors' errors are cleared, the wrapper is reset and every editor re-reads its value. Editors
 * are first built only after Init supplies drive logic, and they are rebuilt whenever the selected
 * function changes.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using Privalix.TcDriveCommon.Systems;
    using CalreTra.TcDriveManagerLib;
    using CalreTra.TcDriveManagerUI.Resources;
    using CalreTra.TcDriveManagerUI;

    /// <summary>
    /// 安全功能 ViewModel
    /// </summary>
    public class SafetyFunctionViewModel : DMBaseViewModel
    {
        // ==> Parent
        /// <summary>
        /// 父节点
        /// </summary>
        public SafetySettingViewModel Parent { get; private set; }

        // ==> Local Fields
        private bool isActive;
        private SafetyFunction safetyFunction;
        private SafetyWrapper safetyWrapper;

        // ==> Constructors

        /// <param name="safetyFunction">安全功能</param>
        public SafetyFunctionViewModel(SafetySettingViewModel parent, SafetyFunction safetyFunction) : base(parent)
        {
            this.safetyFunction = safetyFunction;
            this.Parent = parent;
            // Parent is dereferenced here, so a null parent throws during construction.
            safetyWrapper = new SafetyWrapper(safetyFunction, this.Parent.SafetySettings);
        }



        // ==> Public Properties

        /// <summary>
        /// 安全功能 ID
        /// </summary>
        public int Id
        {
            get { return safetyFunction.Id; }
        }

        /// <summary>
        /// 功能名称
        /// </summary>
        public string Name
        {
            get 
            { 
                // The description of the function type is the base text; the function number goes
                // after its fourth character.
                var name = DMUtil.GetDescription(safetyFunction.SafetyFunctionType);
                if (!string.IsNullOrEmpty(name) && name.Length > 3)
                {
                    if (safetyFunction.FunctionId != null)
                    {
                        // The Length > 3 check keeps index 4 within the string. For example, a
                        // description "ABCDEFG" with FunctionId 2 becomes "ABCD2 EFG", while a
                        // four-character description gets the number appended at its end.
                        name = name.Insert(4, safetyFunction.FunctionId.Value.ToString() + " ");
                    }
                }
                return name;
            }
        }

        public System.Windows.Media.ImageSource Image
        {
            get
            {
                // The picture is looked up by the enum name of the function type.
                return PictureDb.GetXamlPic(safetyFunction.SafetyFunctionType.ToString());
            }
        }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            // Base Init runs first so that DrvLogic and DrvTree are set before editors are built;
            // without drive logic the editor list stays empty.
            base.Init(driveLogic, idrvTree);
            if (DrvLogic != null)
            {
                InitResetEditors();
            }
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // If the base refresh fails, this returns early and neither the allowed list nor the
            // editors are touched.
            if (!await base.RefreshView(eRequestMode))
            {
                return false;
            }
            RaisePropertyChanged("AllowedSafetyFunctions");
            await RefreshEditors();
            return true;
        }

        /// <summary>
        /// 当前是否选择的是激活状态
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                // The list is re-announced only when the value actually changes to true, so a view
                // being activated picks up functions freed since it was last shown.
                if (SetProperty(ref isActive, value) && isActive)
                {
                    RaisePropertyChanged("AllowedSafetyFunctions");
                }
            }
        }

        /// <summary>
        /// 获取或设置当前的安全功能
        /// </summary>
        public SafetyFunction SafetyFunction
        {
            get
            {
                return safetyFunction;
            }
            set
            {
                // Editors are rebuilt because the new function can have a different parameter
                // block. Name and Image are derived from the function, so they are re-announced.
                if (SetProperty(ref safetyFunction, value))
                {
                    if (safetyWrapper != null)
                    {
                        safetyWrapper.Function = safetyFunction;
                    }
                    InitResetEditors();
                    RaisePropertyChanged("Name");
                    RaisePropertyChanged("Image");
                }
            }
        }

        public List<SafetyFunction> AllowedSafetyFunctions
        {
            get
            {
                // The result holds the supported functions not yet used, followed by the current
                // one. For example, with supported {A,B,C}, used {A,B} and current A, the result
                // is C then A. If settings or the supported list is null or empty, the result is
                // an empty list.
                var items = new List<SafetyFunction>();
                var settings = TcLogic.GetSafetySettings(DrvTree);
                if (settings != null && settings.SupportedSafetyFunctions != null && settings.SupportedSafetyFunctions.Count > 0)
                {
                    // 遍历支持的安全功能列表
                    foreach (var item in settings.SupportedSafetyFunctions)
                    {
                        // 不包含在已使用的安全功能列表中
                        if (settings == null || settings.SafetyFunctions == null || !settings.SafetyFunctions.Contains(item))
                        {
                            items.Add(item);
                        }
                    }
                    // 包含当前选择的安全功能
                    if (settings != null && settings.SafetyFunctions != null && settings.SafetyFunctions.Contains(safetyFunction))
                    {
                        items.Add(safetyFunction);
                    }
                }
                return items;
            }
        }

        private ObservableCollection<DMComplexEditorViewModel> dmComplexEditors;
        public ObservableCollection<DMComplexEditorViewModel> DMComplexEditors
        {
            get
            {
                if (dmComplexEditors == null)
                {
                    // The collection is created once and then only cleared and refilled, so
                    // bindings keep the same instance.
                    dmComplexEditors = new ObservableCollection<DMComplexEditorViewModel>();
                }
                return dmComplexEditors;
            }
        }


        // ==> Local Functions

        private void InitResetEditors()
        {
            if (TcLogic != null)
            {
                // Settings are updated from the drive tree before the list is cleared and the
                // wrapper is reset. Editors are added only if a current parameter block exists,
                // one per index from 0 to NrOfParameters - 1.
                TcLogic.UpdateSafetySettings(DrvTree);

                DMComplexEditors.Clear();
                if (safetyWrapper != null)
                {
                    safetyWrapper.InitReset();
                    if (safetyWrapper.CurrentParameterBlock != null)
                    {
                        var pb = safetyWrapper.CurrentParameterBlock;
                        for (uint pn = 0; pn < pb.NrOfParameters; pn++)
                        {
                            var def = safetyWrapper.CurrentParameterBlock.GetParameterDefinition(pn);
                            DMComplexEditors.Add(NewEditor(def));
                        }                        
                    }
                }
            }
        }

        private DMComplexEditorViewModel NewEditor(ParameterDefinition paradef)
        {
            // The editor's Name is the parameter's property name, which the get and set callbacks
            // use as the key into the parameter block.
            var editor = new DMComplexEditorViewModel(paradef.unit);
            editor.Name = paradef.propertyName;
            editor.Description = paradef.name;
            editor.Symbol = paradef.symbol;
            editor.ColDescriptionWidth = 80;
            editor.GetSIValueCallBack = GetSafetyParaValue;
            editor.SetSIValueCallBack = SetSafetyParaValue;
            return editor;
        }

        private async Task<double?> GetSafetyParaValue(DMComplexEditorViewModel editor)
        {
            if (safetyWrapper != null)
            {
                // The value comes from the wrapper's current parameter block, looked up by the
                // editor's name.
                return safetyWrapper.CurrentParameterBlock.GetParameter(editor.Name);
            }
            else
            {
                // With no wrapper, the editor receives null.
                return await Task.FromResult(default(double?));
            }
        }

        private async Task<bool> SetSafetyParaValue(DMComplexEditorViewModel editor, double value)
        {
            // The new value is written into the block, then the function is updated for that
            // parameter name. Editors are cleared, the wrapper is reset and the values are re-read
            // only when TcLogic exists; the method returns true in every path that completes.
            safetyWrapper.CurrentParameterBlock.SetObjectParameter(editor.Name, value);
            safetyWrapper.UpdateSafetyFunction(editor.Name);
            if (TcLogic != null)
            {
                ResetAllEditorErrorInfo();
                safetyWrapper.InitReset();
                await RefreshEditors();
            }
            return true;
        }

        /// <summary>
        /// 重置所有Editor错误信息
        /// </summary>
        private void ResetAllEditorErrorInfo()
        {
            // Error text is cleared only when a parameter block exists.
            if (safetyWrapper != null && safetyWrapper.CurrentParameterBlock != null)
            {
                foreach (var editor in DMComplexEditors)
                {
                    editor.ErrorInfo = string.Empty;
                }
            }
        }

        private async Task RefreshEditors()
        {
            if (safetyWrapper != null && safetyWrapper.CurrentParameterBlock != null)
            {
                // Each editor refreshes in turn, and each one is awaited before the next starts.
                foreach (var editor in DMComplexEditors)
                {
                    await editor.RefreshDisplayValue();
                }
            }
        }
    }
}
