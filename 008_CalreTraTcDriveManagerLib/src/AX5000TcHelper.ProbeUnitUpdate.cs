/*
 * Refreshes the probe unit with ID 0 of an inverter channel from a list of drive parameters. A
 * fresh unit is built from the parameters' set values and then merged into the channel. If the
 * channel has no probe unit list, a new list is created. If the list lacks unit 0, the fresh unit
 * is added. Otherwise the existing unit keeps its identity and only selected fields are copied
 * onto it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privalix.TcMbxGateway;
using System.Security.Cryptography.X509Certificates;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Helper class specific for AX5000.
    /// </summary>
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Definitions for the NcEncPosSrc_Sercos param
        /// </summary>
        private enum NcEncPosSrc_Sercos
        {
            Default, // NC Position SRC default
            Feedback1, // NC Position SRC Feedback 1
            Feedback2, // NC Position SRC Feedback 2
        }

        /// <summary>
        /// Update the ProbeUnit from paras
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="_parameters"></param>
        /// <returns></returns>
        public async Task UpdateProbeUnitFromPara(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // Nothing happens unless the tree node is an inverter channel and a parameter list is
            // given, so other node kinds and null input leave the model untouched.
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null)
            {
                IDriveTreeHelper.GetRootDMDrive(drvTree);
                DMInverterChannelType invChn = drvTree as DMInverterChannelType;
                int nChnId = invChn.ChnId;
                // Builds a complete probe unit from the set values for this channel, with 0 passed
                // as the unit number; the result may be null when the parameters yield none.
                ProbeUnitType _newProbeUnitFromPara = await GetProbeUnitFunctionFromPara(drvTree, _parameters, nChnId, 0, WhichValue.SetValue);
                if (invChn.ProbeUnit == null)
                {
                    if (_newProbeUnitFromPara != null)
                        invChn.ProbeUnit = new List<ProbeUnitType>() { _newProbeUnitFromPara };
                }
                else
                {
                    // Only the unit with ID 0 is matched; other probe units in the list are never
                    // touched.
                    var existPU = invChn.ProbeUnit.FirstOrDefault(p => p.ID == 0);

                    if (existPU == null)
                    {
                        // Adds the rebuilt unit as is when the parameters yielded one.
                        if (_newProbeUnitFromPara != null)
                            invChn.ProbeUnit.Add(_newProbeUnitFromPara);
                    }
                    else if (_newProbeUnitFromPara != null)
                    {
                        // Fields are copied onto the existing object rather than replacing it, so
                        // any reference to it elsewhere stays valid and members not listed here
                        // keep their values.
                        existPU.IsConfigured = _newProbeUnitFromPara.IsConfigured;
                        existPU.ProbeControl.ActivePositiveEdge = _newProbeUnitFromPara.ProbeControl.ActivePositiveEdge;
                        existPU.ProbeControl.ActiveNegativeEdge = _newProbeUnitFromPara.ProbeControl.ActiveNegativeEdge;
                        existPU.Mode = _newProbeUnitFromPara.Mode;
                        existPU.AutoActivation = _newProbeUnitFromPara.AutoActivation;
                        existPU.Logic.LogicOperation = _newProbeUnitFromPara.Logic.LogicOperation;
                        existPU.Logic.HighActive = _newProbeUnitFromPara.Logic.HighActive;
                        if (existPU.Mux != null)
                        {
                            // Walks only the existing multiplexer entries; entries that exist only
                            // in the rebuilt unit are not added.
                            for (int mux = 0; mux < existPU.Mux.Count; mux++)
                            {
                                // Signals are filled in only when the existing list exists but is
                                // empty; a populated list is never merged, and a null list gives a
                                // null count, fails the test and stays null.
                                if (existPU.Mux[mux] != null && existPU.Mux[mux].SupportedSignals?.Count == 0)
                                {
                                    if (_newProbeUnitFromPara.Mux?.Count > mux && _newProbeUnitFromPara.Mux[mux] != null && _newProbeUnitFromPara.Mux[mux].SupportedSignals?.Count > 0)
                                    {
                                        foreach (var ssig in _newProbeUnitFromPara.Mux[mux].SupportedSignals)
                                        {
                                            existPU.Mux[mux].SupportedSignals.Add(ssig);
                                        }
                                    }
                                }
                                // Selection and polarity are copied per index only when both units
                                // have a non-null entry at that position; for example, with 2
                                // existing entries and 1 rebuilt one, entry 1 keeps its old
                                // settings.
                                if (existPU.Mux[mux] != null && _newProbeUnitFromPara.Mux?.Count > mux && _newProbeUnitFromPara.Mux[mux] != null)
                                {
                                    existPU.Mux[mux].SignalSelection = _newProbeUnitFromPara.Mux[mux].SignalSelection;
                                    existPU.Mux[mux].HighActive = _newProbeUnitFromPara.Mux[mux].HighActive;
                                }
                            }

                        }
                        existPU.ProbeValueSource = _newProbeUnitFromPara.ProbeValueSource;
                    }
                }
                invChn = null;
            }

        }
    }
}
