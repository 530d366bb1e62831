/*
 * Presents one drive parameter as a two-state toggle. Callers set the integer meaning true and the
 * integer meaning false, each with a text. RefreshView uploads the parameter, reads its actual
 * value as CoE or SoE data and maps it to true, to false or, for any other value, to no state. The
 * toggle command writes the other state's value as the set value, downloads it, shows any error
 * text and refreshes the parent view model.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMToggleEditorViewModel : DMBaseViewModel
    {
        /// <summary>
        /// The two state values both default to 0 until their setters run; with neither set, a
        /// value of 0 reads as true because the true value is compared first.
        /// </summary>
        int nValTrue;
        string textInTrueState;
        int nValFalse;
        string textInFalseState;

        public DMToggleEditorViewModel()
        { }
        public DMToggleEditorViewModel(DMBaseViewModel parentVM, ParaViewModelEx paraDataVM) : base(parentVM)
        {
            ParaDataVM = paraDataVM;
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // Writes the field directly and raises the three dependent properties itself; the
            // refresh mode is ignored and the result is always true.
            curState = await GetIsTrueState();
            RaisePropertyChanged(nameof(IsTrueState));
            RaisePropertyChanged(nameof(StateText));
            RaisePropertyChanged(nameof(HasState));
            return true;
        }

        public ParaViewModelEx ParaDataVM { get; private set; }

        public void SetTureStateText(int nVal, string textInTrueState)
        {
            nValTrue = nVal;
            this.textInTrueState = textInTrueState;
        }

        public void SetFalseStateText(int nVal, string textInFalseState)
        {
            nValFalse = nVal;
            this.textInFalseState = textInFalseState;
        }

        ICommand setIsTrueStateStateCommand;
        public ICommand SetIsTrueStateCommand
        {
            get
            {
                if (setIsTrueStateStateCommand == null)
                {
                    setIsTrueStateStateCommand = new RelayCommand(async p => await SetIsTrueState());
                }
                return setIsTrueStateStateCommand;
            }
        }

        async Task SetIsTrueState()
        {
            // Nothing happens without a current state, so a parameter whose value matches neither
            // configured value cannot be toggled from here.
            if (ParaDataVM.ParaData != null && TcLogic != null && curState != null)
            {
                // Writes the value of the opposite state: a true state writes nValFalse, and a
                // false state writes nValTrue.
                var nVal = curState.Value ? nValFalse : nValTrue;
                bool bEditorLostFocus0 = false;
                if (ParaDataVM.ParaData is CoEDataItem)
                {
                    bEditorLostFocus0 = ((CoEDataItem)ParaDataVM.ParaData).SetDisplayValue(WhichValue.SetValue, nVal.ToString(), ParaDataVM.CurrentCulture, useScalingIfExist: true);
                }
                else if (ParaDataVM.ParaData is SoEDataItem)
                {
                    var soEDataVal = (SoEDataItem)ParaDataVM.ParaData;
                    // A missing channel id falls back to channel 0.
                    int chId = ParaDataVM.ChannelId == null ? 0 : ParaDataVM.ChannelId.Value;
                    bEditorLostFocus0 = soEDataVal.SetDisplayValue(chId, WhichValue.SetValue, nVal.ToString(), ParaDataVM.CurrentCulture);
                }
                // Downloads only when SetDisplayValue returned true; otherwise nothing is sent and
                // the parent is not refreshed.
                if (bEditorLostFocus0)
                {
                    var downloadPara = await TcLogic.DownloadParameter(ParaDataVM.ParaData, ParaDataVM.ChannelId);
                    // Info becomes empty when the download returns null, else takes its error
                    // text, which may itself be empty.
                    ParaDataVM.Info = downloadPara == null ? string.Empty : downloadPara.ErrMessage;
                    if (!string.IsNullOrEmpty(downloadPara == null ? null : downloadPara.ErrMessage))
                    {
                        MessageBox.Show(Application.Current.MainWindow, downloadPara.ErrMessage, $"{Strings.Download} {ParaDataVM.DisplayIndex} ({ParaDataVM.DisplayName})");
                    }
                    // The parent is refreshed in Normal mode after every download attempt, whether
                    // or not an error was reported.
                    if (ParentVM != null)
                    {
                        await ParentVM.RefreshView(TcDMRefreshMode.Normal);
                    }
                }
            }
        }

        public string StateText
        {
            get
            {
                if (curState != null)
                {
                    return curState.Value == false ? textInFalseState : textInTrueState;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public bool HasState
        {
            get
            {
                return curState != null;
            }
        }

        string text;
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                SetProperty(ref text, value);
            }
        }

        bool? curState;
        public bool? IsTrueState
        {
            get
            {
                return curState;
            }
            set
            {
                // Setting IsTrueState raises only its own change; StateText and HasState are
                // re-raised only by RefreshView.
                SetProperty(ref curState, value);
            }
        }

        /// <summary>
        /// Returns null when TcLogic or the parameter is missing, when no value can be read, or
        /// when the value matches neither configured value.
        /// </summary>
        async Task<bool?> GetIsTrueState()
        {
            bool? state = null;
            if (TcLogic != null && ParaDataVM.ParaData != null)
            {
                await TcLogic.UploadParameter(ParaDataVM.ParaData, ParaDataVM.ChannelId);

                double? value = null;
                if (ParaDataVM.ParaData is CoEDataItem)
                {
                    value = ((CoEDataItem)ParaDataVM.ParaData).TryGetDoubleValueInUnit(WhichValue.ActValue, ParaDataVM.CurrentCulture, useScalingIfExist: true);
                }
                else if (ParaDataVM.ParaData is SoEDataItem)
                {
                    var soEDataVal = (SoEDataItem)ParaDataVM.ParaData;
                    int chId = ParaDataVM.ChannelId == null ? 0 : ParaDataVM.ChannelId.Value;
                    value = soEDataVal.TryGetDoubleValueInUnit(chId, WhichValue.ActValue, ParaDataVM.CurrentCulture);
                }

                if (value != null)
                {
                    // The value is truncated toward zero before comparing, so 1.7 compares as 1;
                    // nValTrue is checked first, so if both configured values are equal the result
                    // is true.
                    int intVal = (int)value.Value;
                    if (intVal == nValTrue)
                    {
                        state = true;
                    }
                    else if (intVal == nValFalse)
                    {
                        state = false;
                    }
                }
            }
            return state;
        }

        public Visibility ErrorInfoVisibility
        {
            get { return ParaDataVM == null ? Visibility.Collapsed : ParaDataVM.ErrorInfoVisibility; }
        }

        public string Info
        {
            get { return ParaDataVM == null ? string.Empty : ParaDataVM.Info; }
        }

        public bool IsToolTipOpen
        {
            set
            {
                if (ParaDataVM != null)
                {
                    ParaDataVM.IsToolTipOpen = value;
                }
            }
        }

        string paraInfo;
        public string ParaInfo
        {
            get
            {
                // Once built, the text is cached; while DisplayIndex is empty nothing is cached
                // and null is returned, so the check repeats on each get. It shows Index, not
                // DisplayIndex, followed by ": " and Name when a name exists.
                if (string.IsNullOrEmpty(paraInfo))
                {
                    StringBuilder sb = new StringBuilder();
                    if (!string.IsNullOrEmpty(ParaDataVM.DisplayIndex))
                    {
                        sb.Append(ParaDataVM.Index);
                        if (!string.IsNullOrEmpty(ParaDataVM.Name))
                        {
                            sb.Append(": " + ParaDataVM.Name);
                        }
                        paraInfo = sb.ToString();
                    }
                }
                return paraInfo;
            }
        }
    }
}
