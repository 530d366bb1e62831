using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Model for the gain scheduling section of the velocity control.
    /// </summary>
    public class VelocityCtrlGainSchedulingViewModel : DMBaseViewModel
    {

        /// <summary>
        /// The command to download the 5 velocity/gain value pairs.
        /// </summary>
        private ICommand downloadValuesCommand;

        /// <summary>
        /// Constructor with null as the parent ViewModel.
        /// </summary>
        public VelocityCtrlGainSchedulingViewModel() : this(null)
        {
        }

        /// <summary>
        /// Constructor, initializes the superclass <see cref="DMBaseViewModel"/> and the characteristic diagram.
        /// </summary>
        public VelocityCtrlGainSchedulingViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = CalreTra.TcDriveManagerUI.Culture.Strings.VelocityCtrl_GainScheduling;
            VeloGainfactorCharacteristicDiagram = new BaseCharacteristicDiagram();
            VeloGainfactorCharacteristicDiagram.setUnit(new Tuple<string, string>(CalreTra.TcDriveManagerUI.Culture.Strings.VelocityInRpm, CalreTra.TcDriveManagerUI.Culture.Strings.GainFactorInPercentage));
        }

        private bool hasValidConfiguration = true;
        
        /// <summary>
        /// Describes is more than one velocity is set and if they are set in an asccending order.
        /// Will be displayed in the UI.
        /// </summary>
        public bool HasValidConfiguration
        {
            get { return hasValidConfiguration; }
            set { SetProperty(ref hasValidConfiguration, value); }
        }

        private string validationError = String.Empty;

        /// <summary>
        /// Contains an ErrorMessage when the velocity values aren't set in an ascending order
        /// Will be displayed in the UI.
        /// </summary>
        public string ValidationError
        {
            get { return validationError; }
            set { SetProperty(ref validationError, value); }
        }

        /// <summary>
        /// Contains a basic characteristic diagram.
        /// Will be displayed in the UI.
        /// </summary>
        public BaseCharacteristicDiagram VeloGainfactorCharacteristicDiagram
        {
            get;
            set;
        }

        /// <summary>
        /// Checks and updates the charecteristic diagram object.
        /// </summary>
        protected void RefreshPlot()
        {
            List<Tuple<Double, Double>> pairs = new List<Tuple<Double, Double>>();

            // Both collections must be non-null, non-empty and of equal length, otherwise no pairs
            // are built and the plot is hidden.
            if(veloParaViewExColl?.ParaVMExList?.Count > 0 && gainfactorParaViewExColl?.ParaVMExList?.Count > 0 && veloParaViewExColl?.ParaVMExList?.Count == gainfactorParaViewExColl?.ParaVMExList?.Count)
            {
                // The loop bound is read once into i, so the pairs are built in index order from
                // both collections; index x of the velocity list always pairs with index x of the
                // gain factor list, as InitEditors adds them together.
                for(int i = veloParaViewExColl.ParaVMExList.Count, x = 0; x < i; x++)
                {
                    // Double.Parse throws on an empty or malformed SetValue; the exception is not
                    // caught here, so a bad entry stops the plot update and propagates to the
                    // caller.
                    Double velo = Double.Parse(veloParaViewExColl.ParaVMExList[x].SetValue, TcLogic.CurrentCulture);
                    Double gainfactor = Double.Parse(gainfactorParaViewExColl.ParaVMExList[x].SetValue, TcLogic.CurrentCulture);
                    pairs.Add(new Tuple<Double, Double>(velo, gainfactor));
                }
            }

            // A single point cannot form a curve, so at least two pairs are needed before the
            // diagram is shown.
            VeloGainfactorCharacteristicDiagram.PlotVisible = (pairs.Count > 1);
            if(pairs.Count > 1)
            {
                var velos = pairs.Select(a => a.Item1).ToList();
                var gainfactors = pairs.Select(a => a.Item2).ToList();
                // A leading point at velocity 0 holding the first gain factor draws a flat segment
                // from standstill up to the first configured velocity.
                velos.Insert(0, 0);
                gainfactors.Insert(0, gainfactors[0]);

                // The curve is extended past the last velocity so the final gain shows as a flat
                // tail. By default the tail ends at 1.2 times the last velocity, e.g. 1000 rpm
                // gives 1200 rpm.
                var velo = velos[velos.Count - 1] * 1.2;
                // When the last two velocities rise, the tail instead extends by half the last
                // step, e.g. 800 and 1000 rpm give 1100 rpm. The fallback also applies when the
                // last step is zero or negative.
                if(velos[velos.Count - 1] > velos[velos.Count - 2])
                {
                    velo = velos[velos.Count - 1] + (velos[velos.Count - 1] - velos[velos.Count - 2]) / 2;
                }

                velos.Add(velo);
                // The extra tail point repeats the last gain factor, so velos and gainfactors stay
                // the same length.
                gainfactors.Add(gainfactors[gainfactors.Count - 1]);
                // The diagram size is set before the data so the plot is laid out at 150 by 150
                // when RefreshPlot draws it.
                VeloGainfactorCharacteristicDiagram.setDiagramSize(150, 150);
                VeloGainfactorCharacteristicDiagram.setData(new Privalix.TcDriveCommon.LinAlg.Vector(velos.ToArray()), new Privalix.TcDriveCommon.LinAlg.Vector(gainfactors.ToArray()));
                VeloGainfactorCharacteristicDiagram.RefreshPlot();
            }
        }

        /// <summary>
        /// Indicates whether the gain scheduling description is supported for the current drive.
        /// </summary>
        public bool IsGainSchedulingSupported
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        /// <param name="driveLogic"></param>
        /// <param name="idrvTree"></param>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            // Without drive logic there is nothing to bind to, so the editors and collections stay
            // empty and the plot stays hidden.
            if(null == DrvLogic) { return; }
            InitEditors();
            // The collections are initialised only after InitEditors has filled them with their
            // parameter view models.
            paraViewExColl.Init(this);
            veloParaViewExColl.Init(this);
            gainfactorParaViewExColl.Init(this);

            List<ParaData> paralist = TcLogic.GetOfflineParameterlist();
            IsGainSchedulingSupported = TcLogic.IsGainSchedulingSupported(DrvTree, paralist);
            // The whole section is collapsed when the offline parameter list shows no gain
            // scheduling support for this drive tree.
            Visibility = IsGainSchedulingSupported ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Refreshes the ViewModel parameters.
        /// </summary>
        /// <param name="eRequestMode"></param>
        /// <returns></returns>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                // Any exception during refresh, including a parse error in Validate or
                // RefreshPlot, is swallowed and reported as false.
                if (this.CanIgnoreRefreshView()) return false;
                if (null == DrvLogic) return false;

                // refresh all member collections
                await paraViewExColl.RefreshView(eRequestMode);
                await veloParaViewExColl.RefreshView(eRequestMode);
                await gainfactorParaViewExColl.RefreshView(eRequestMode);

                // Validate
                Validate();
                // Validation runs before plotting so the error text matches the values being
                // drawn.
                RefreshPlot();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Downloads the values to the drive.
        /// </summary>
        /// <returns></returns>
        public override async Task<bool> Download()
        {
            // This uses the same skip check as RefreshView, so a view that ignores refreshes never
            // downloads either.
            if (this.CanIgnoreRefreshView()) return false;
            if (null == DrvLogic) return false;

            try
            {
                // The collections are downloaded in sequence; if one fails, the later ones are not
                // sent and the earlier ones stay written.
                await paraViewExColl.Download();
                await veloParaViewExColl.Download();
                await gainfactorParaViewExColl.Download();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each velocity of the velocity/gain value pairs has to be bigger than the velocity of the previous pair.
        /// <br/>
        /// <br/>Will set two properties, HasValidConfiguration and ValidationError.
        /// </summary>
        private void Validate()
        {
            List<Tuple<Double, Double>> pairs = new List<Tuple<Double, Double>>();

            if (veloParaViewExColl?.ParaVMExList?.Count > 0 && gainfactorParaViewExColl?.ParaVMExList?.Count > 0 && veloParaViewExColl?.ParaVMExList?.Count == gainfactorParaViewExColl?.ParaVMExList?.Count)
            {
                for (int i = veloParaViewExColl.ParaVMExList.Count, x = 0; x < i; x++)
                {
                    Double velo = Double.Parse(veloParaViewExColl.ParaVMExList[x].SetValue, TcLogic.CurrentCulture);
                    Double gainfactor = Double.Parse(gainfactorParaViewExColl.ParaVMExList[x].SetValue, TcLogic.CurrentCulture);
                    pairs.Add(new Tuple<Double, Double>(velo, gainfactor));
                }
            }

            Boolean valid = true;

            // Zero or one pair counts as valid, as there is no order to check.
            if(pairs.Count > 1)
            {
                for(int i = pairs.Count, x = 0; x < i - 1; x++)
                {
                    // Velocities must rise strictly: equal neighbours, e.g. 500 and 500, are
                    // rejected as well as falling ones.
                    if(pairs[x].Item1 >= pairs[x + 1].Item1)
                    {
                        valid = false;
                        break;
                    }
                }
            }

            HasValidConfiguration = valid;
            // The message is cleared whenever the configuration becomes valid again.
            ValidationError = HasValidConfiguration ? "" : CalreTra.TcDriveManagerUI.Culture.Strings.VeloValuesHasToDoAscending;
        }

        /// <summary>
        /// ParaViewModel for the gain scheduling configuration
        /// </summary>
        public ParaViewModelEx VeloGainSchedulingConfiguration { get; private set; }

        /// <summary>
        /// ParaViewModel for the gain scheduling validity bit.
        /// </summary>
        public ParaViewModelEx VeloGainSchedulingHasValidData { get; private set; }

        /// <summary>
        /// Initializes the para viewmodels.
        /// </summary>
        private void InitEditors()
        {
            // Inverter Channel?
            int? iChannelId = null;
            // Only an inverter channel supplies a channel id; for other tree nodes the parameters
            // are created without one.
            if (this.DrvTree != null && this.DrvTree is DMInverterChannelType)
            {
                iChannelId = (DrvTree as DMInverterChannelType).ChnId;
            }

            // Configuration
            paraViewExColl.AddParaViewModelEx(
                VeloGainSchedulingConfiguration = (new ParaViewModelEx("VelocityControl_GainSchedulingConfiguration", iChannelId)
                {
                    DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.GainSchedulingConfiguration,
                    Alignment = Orientation.Horizontal
                }));

            // Validity bit
            paraViewExColl.AddParaViewModelEx(
                VeloGainSchedulingHasValidData = (new ParaViewModelEx("VelocityControl_GainScheduling_IsDataValid", iChannelId)
                {
                    DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.GainSchedulingDataIsValid,
                    Alignment = Orientation.Horizontal
                }));

            // Value pairs
            const int count = 5;
            // Parameter names are zero-based (Velocity0 to Velocity4), while the display names are
            // one-based (1 to 5).
            for (int i = 0; i < count; i++)
            {
                veloParaViewExColl.AddParaViewModelEx(
                    new ParaViewModelEx("VelocityControl_GainScheduling_Velocity" + i.ToString(), iChannelId)
                    {
                        DisplayName = String.Format(CalreTra.TcDriveManagerUI.Culture.Strings.Velocity + " {0}", (i + 1).ToString()),
                        Alignment = Orientation.Horizontal,
                        DisplayNameVisibility = Visibility.Collapsed
                    });
                gainfactorParaViewExColl.AddParaViewModelEx(
                    new ParaViewModelEx("VelocityControl_GainScheduling_GainFactor" + i.ToString(), iChannelId)
                    {
                        DisplayName = String.Format(CalreTra.TcDriveManagerUI.Culture.Strings.GainFactor + " {0}", (i + 1).ToString()),
                        Alignment = Orientation.Horizontal,
                        DisplayNameVisibility = Visibility.Collapsed
                    });
            }
            // All three collections share one handler, so editing any value revalidates and
            // replots.
            ParaViewExColl.ParaExViewModelPropertyChanged += paraViewExColl_ParaExViewModelPropertyChanged;
            veloParaViewExColl.ParaExViewModelPropertyChanged += paraViewExColl_ParaExViewModelPropertyChanged;
            gainfactorParaViewExColl.ParaExViewModelPropertyChanged += paraViewExColl_ParaExViewModelPropertyChanged;
        }


        /// <summary>
        /// Updates the charecteristic diagram if the values in the ParaViewModelExCollector has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void paraViewExColl_ParaExViewModelPropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ((sender is ParaViewModelEx) && (e.PropertyName == nameof(ParaViewModelEx.SetValue)))
            {
                Validate();
                RefreshPlot();
            }
            // A download request from a single editor refreshes only the configuration collection,
            // not the value pairs.
            if ((sender is ParaViewModelEx) && (e.PropertyName == nameof(ParaViewModelEx.RequestDownloadFired)))
            {
                ParaViewExColl.RefreshView();
            }
        }

        /// <summary>
        /// Gets the command to download the 5 velocity/gain value pairs.
        /// </summary>
        public ICommand DownloadValuesCommand
        {
            get
            {
                if (downloadValuesCommand == null)
                {
                    // The command is created on first access and reused afterwards. The async
                    // lambda is not awaited by the caller, so a failure in DownloadValues is not
                    // reported back through the command.
                    downloadValuesCommand = new RelayCommand(async (p) => { try { await DownloadValues(); } catch { } });
                }

                return downloadValuesCommand;
            }
        }

        /// <summary>
        /// Downloads the velocity/gain value pairs to the drive.
        /// </summary>
        private async Task DownloadValues()
        {
            // Unlike Download, this sends only the velocity and gain pairs, leaving the
            // configuration and validity parameters untouched, and has no try/catch.
            await VeloParaViewExColl.Download();
            await GainfactorParaViewExColl.Download();
        }

        /// <summary>
        /// Contains the configuration parameter and has valid data parameter (gain scheduling).
        /// </summary>
        private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();

        /// <summary>
        /// Contains the velocity value which are set in the paraViewExColl (gain scheduling) parameter.
        /// </summary>
        private DMParaViewModelExCollector veloParaViewExColl = new DMParaViewModelExCollector();

        /// <summary>
        /// Contains the gain factor values which have a relation with the velocity values in the veloParaViewExColl (gain scheduling)
        /// parameter.
        /// </summary>
        private DMParaViewModelExCollector gainfactorParaViewExColl = new DMParaViewModelExCollector();

        /// <summary>
        /// Contains the configuration parameter and has valid data parameter (gain scheduling).
        /// </summary>
        public DMParaViewModelExCollector ParaViewExColl
        {
            get { return paraViewExColl; }
        }

        /// <summary>
        /// Contains the velocity value which are set in the paraViewExColl (gain scheduling) parameter.
        /// </summary>
        public DMParaViewModelExCollector VeloParaViewExColl
        {
            get { return veloParaViewExColl;  }
        }

        /// <summary>
        /// Contains the gain factor values which have a relation with the velocity values in the veloParaViewExColl (gain scheduling)
        /// parameter.
        /// </summary>
        public DMParaViewModelExCollector GainfactorParaViewExColl
        {
            get { return gainfactorParaViewExColl; }
        }
    }
}
