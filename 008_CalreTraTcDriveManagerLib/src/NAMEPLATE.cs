/*
 * Holds a nameplate as one header plus an ordered list of items, and builds an empty item template
 * for a synchronous rotary motor. Both property setters are internal, and New fills both of them;
 * the header and every item are built with the encoding passed in. GetByteSize reports the header
 * length plus the file size stored in the header, so it depends on nFileSize being set after the
 * items are filled.
 */
using CalreTra.TcDriveBase;
using System;
using System.Collections.Generic;
using System.Text;

namespace CalreTra.TcDriveManagerLib
{
    public class NAMEPLATE
    {
        /// <summary>
        /// Null until New or other library code assigns it; GetByteSize treats a null header as an
        /// empty nameplate.
        /// </summary>
        public NAMEPLATE_HEADER Header { get; internal set; }
        public List<NAMEPLATE_ITEM> Items { get; internal set; }

        /// <summary>
        /// Gets the byte size of the whole Nameplate struct
        /// </summary>
        /// <returns>Returns the byte size of the whole Nameplate struct or zero if the Nameplate is empty</returns>
        public int GetByteSize()
        {
            // A nameplate without a header, or with a null or empty item list, counts as zero
            // bytes even if the header holds a file size.
            if (Header != null && Items != null && Items.Count > 0)
            {
                // The item sizes are not summed here; the result relies on nFileSize. A header
                // from NewHeader has nFileSize 0, so a fresh template reports 24 bytes.
                return Header.nFileSize + NAMEPLATE_HEADER.nNamePlateHeaderLen  ;
            }
            return 0;
        }
        /// <summary>
        /// Creates a new instance of the Nameplate structure from the selected motor constructon type
        /// </summary>
        /// <param name="motorConstructionType">An enum type to specify motor construction, currently only Rotatory is supported</param>
        /// <param name="encoding">The text encoding used for the items and the header</param>
        /// <returns>A new instance of the Nameplate structure</returns>
        public static NAMEPLATE New(ConstrTypeType motorConstructionType, System.Text.Encoding encoding)
        {
            // Only SyncRot is built; every other construction type throws NotImplementedException.
            if (motorConstructionType == ConstrTypeType.SyncRot)
            {
                try
                {
                    // Items are added in a fixed order, and Items keeps that order.
                    List<NAMEPLATE_ITEM> tmpItemList = new List<NAMEPLATE_ITEM>();

                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.OrderCode));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.Vendor));

                    // CompElecType is built by name rather than from a DataNameType, as an
                    // optional basic visible string with no units and 0 decimals.
                    tmpItemList.Add(NAMEPLATE_ITEM.New1DItem(encoding, "CompElecType" , DataTypeType.visibleString, DataSheetDataUnitType.none, DataSheetDataUnitType.none,0,NAMEPLATE_ITEM_REQUIRED.Optional, NAMEPLATE_ITEM_GROUP.Basic));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.SerialNr));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompName));



                    // Unlike the items from NewItem, the Inrms item is created as a mandatory
                    // uint16, marked fixed, and given one data entry that holds a one-byte array.
                    NAMEPLATE_ITEM tmpElecCurr = NAMEPLATE_ITEM.New1DItem(encoding, DataNameType.Inrms.ToString(),DataTypeType.uint16, DataSheetDataUnitType.none, DataSheetDataUnitType.none, 0, NAMEPLATE_ITEM_REQUIRED.Mandatory, NAMEPLATE_ITEM_GROUP.Basic);
                    tmpElecCurr.IsFixed = true;
                    tmpElecCurr.itemDATAs.Add(new NAMEPLATE_DATA() { dataByteArr = new byte[1] });
                    tmpItemList.Add(tmpElecCurr);
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.ASMCosFi));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.Unrms));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.Iprms));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.kT));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompCon_MaxAcceleration));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompCon_MecMechPerformance));

                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.NnUnrms));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.MnUnrms));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.Mpeak));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.Nmax));

                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompCon_STO));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.I0rms));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.M0));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.Mtc));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.Umaxrms));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompCon_PeakPower));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompCon_Weight));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.J));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.R));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.Lq));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.kErms));

                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.PowerRatingType));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.ThermalClassType));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.ProtectionClassType));
                    
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.PrincipleRotorType));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompMotMain_PoleNumber));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.kT));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompMotMain_MagnFluxDensity));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.MechEff));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompMotFB_SensorType));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompMotFB_SensorResolution));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompMotFB_GearBoxType));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompMotFB_GearRatio));

                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompInterFace_EncType));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompInterFace_EncSignalType));
                    tmpItemList.Add(NAMEPLATE_ITEM.NewItem(encoding, DataNameType.CompInterFace_EncafetyType));


                    // The header comes from NewHeader with the same encoding, so the owner bytes
                    // and the item texts use one encoding.
                    return new NAMEPLATE { Header = NAMEPLATE_HEADER.NewHeader(encoding), Items = tmpItemList };
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                throw new NotImplementedException();
            }
        }
    }
 
}
