/*
 * Collects one cable-length view model for each qualifying inverter channel found in a drive
 * reference tree, then records whether any of them needs a cable length entered, or voltage
 * compensation set or reset. Init stores DriveLogic before filling the list, because each child is
 * built with it. OK validates every child and closes through the base class only when all of them
 * pass. The set and reset methods forward only to the children whose matching flag is true.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MotorCableCollectionViewModel : DMDialogVMBase
    {
        DriveLogic DrvLogic;

        public MotorCableCollectionViewModel()
        {
            IsOkButtonEnabled = true;
            IsCancelButtonVisible = false;
        }

        public void Init(DriveLogic driveLogic, DriveRefType powerDrvRef, MainSupplyType mainsType, MDDouble umains)
        {
            DrvLogic = driveLogic;
            FillMotorCableVMs(powerDrvRef, mainsType, umains);
            // The three summary flags are computed once, after the list is filled, and are false
            // when no child sets the matching flag. Calling Init again appends to the same list
            // rather than replacing it.
            NeedToConfigAnyMotorCableLength = motorCableLengthVMs?.FirstOrDefault(m => m.NeedToConfigMotorCableLength) != null;
            NeedToSetAnyVoltageCompensationForMotorCable = motorCableLengthVMs?.FirstOrDefault(m => m.NeedToSetVoltageCompensation) != null;
            NeedToResetAnyVoltageCompensationForMotorCable = motorCableLengthVMs?.FirstOrDefault(m => m.NeedToResetVoltageCompensation) != null;
        }

        public bool NeedToConfigAnyMotorCableLength { get; private set; }

        public bool NeedToSetAnyVoltageCompensationForMotorCable { get; private set; }

        public bool NeedToResetAnyVoltageCompensationForMotorCable { get; private set; }

        /// <summary>
        /// Walks the tree recursively. An axis module with at least one channel has its channels
        /// inspected and is not descended into, while any other node with children is recursed
        /// into. For example, a module whose first channel has one block with a database motor and
        /// whose second channel has two blocks adds one view model.
        /// </summary>
        private void FillMotorCableVMs(DriveRefType drvRef, MainSupplyType mainsType, MDDouble umains)
        {
            foreach (var drv in drvRef.Items)
            {
                if (drv.Data.IsAxisModule)
                {
                    if (drv.Data.Inverter?.Channels?.Count > 0)
                    {
                        foreach (var chn in drv.Data.Inverter?.Channels)
                        {
                            // Channels with zero blocks or more than one block are skipped, as is
                            // a single block whose motor has no database type.
                            if (chn.Block?.Count == 1)
                            {
                                if (chn.Block?[0].Motor?.DatabaseType != null)
                                {
                                    var vm = new MotorCableLengthViewModel(DrvLogic, chn, mainsType, umains);
                                    motorCableLengthVMs.Add(vm);
                                }
                            }
                        }
                        continue;
                    }
                }
                // Axis modules without channels fall through to here and are searched like
                // ordinary nodes.
                if (drv.Items.Count > 0)
                {
                    FillMotorCableVMs(drv, mainsType, umains);
                }
            }
        }

        private List<MotorCableLengthViewModel> motorCableLengthVMs = new List<MotorCableLengthViewModel>();

        public List<MotorCableLengthViewModel> MotorCableLengthVMs
        {
            get { return motorCableLengthVMs; }
        }

        internal override async Task OnOkButton()
        {
            // A failed validation returns without calling the base handler, so the dialog stays
            // open and the children's error texts stay visible.
            if (!Validate())
            {
                return;
            }
            await base.OnOkButton();
        }

        /// <summary>
        /// Stops at the first failing child, so later children get no error text in that pass. An
        /// empty list returns false, so the dialog cannot be confirmed when no motor qualified.
        /// </summary>
        public bool Validate()
        {
            if (MotorCableLengthVMs?.Count > 0)
            {
                foreach (var mot in MotorCableLengthVMs)
                {
                    if (!mot.Validate())
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        internal void SetVoltageCompensationForMotorCableLength()
        {
            foreach (var mot in MotorCableLengthVMs)
            {
                if (mot.NeedToSetVoltageCompensation)
                {
                    mot.SetVoltageCompensationForMotorCable();
                }
            }
        }

        internal void ResetVoltageCompensationForMotorCableLength()
        {
            foreach (var mot in MotorCableLengthVMs)
            {
                if (mot.NeedToResetVoltageCompensation)
                {
                    mot.ResetVoltageCompensationForMotorCable();
                }
            }
        }
    }
}
