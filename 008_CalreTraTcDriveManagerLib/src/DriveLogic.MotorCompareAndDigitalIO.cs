/*
 * Compares motor parameter sets with per-parameter tolerances, lists which parameters differ
 * between two motors, copies TwinCAT I/O tree disabled states onto drive tree entries and maps
 * digital I/O channels per drive family. Product revision strings are matched against family regex
 * patterns such as AX5xxx and ELJP70xx. These matches decide which parameters are compared and
 * what precision is passed to DMUtil.IsAlmostSame. GetSignificantOrDecimalDigits supplies that
 * precision array to both comparison methods, and its compareDecimal flag selects finer values for
 * some families. RefreshDisabled relies on currentSysman, which InitSysMan sets up lazily and
 * which all of its recursive calls share.
 */
namespace CalreTra.TcDriveManagerLib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using CalreTra.TcDriveBase;
    using System.Text.RegularExpressions;

    public partial class DriveLogic : DMReportable, IDisposable
    {
        /// <summary>
        /// Returns true only when a fixed chain of parameters all match, and the first missing
        /// list1 entry or mismatch ends the chain with false. A non-rotary motor or a null or empty
        /// list gives false at once.
        /// </summary>
        public static bool IsMostLikelyTheSameMotor(string productRevision, bool isRotary, List<DSParameterType> list1, List<DSParameterType> list2)
        {
            bool retVal = false;
            if (isRotary && null != list1 && list1.Count > 0 && null != list2 && list2.Count > 0)
            {
                if (!string.IsNullOrEmpty(productRevision))
                {
                    // Revisions matching ELJP70xx, EL7062 or ASI8xxx are decided only in this
                    // block. Feedback2Type, MnUnrms, Luft, J and Inrms must match in that order,
                    // and a miss returns false without reaching the generic chain below.
                    if (Regex.IsMatch(productRevision, ELJP70xx) ||
                        Regex.IsMatch(productRevision, EL7062) ||
                        Regex.IsMatch(productRevision, ASI8xxx))
                    {
                        // The EL70xx based stepper have some different parameter "behaviour" ...
                        // these can be ignored on compare ...

                        var elJP70xxDs000 = list1.FirstOrDefault(p => p.Name == DataNameType.Feedback2Type);
                        var elJP70xxDs001 = list2.FirstOrDefault(p => p.Name == DataNameType.Feedback2Type);
                        // Only the list1 entry is null-checked, since its name drives the
                        // precision lookup; the list2 entry is passed to IsAlmostSame as found.
                        if (null != elJP70xxDs000 &&
                            DMUtil.IsAlmostSame(elJP70xxDs000, elJP70xxDs001,
                                GetSignificantOrDecimalDigits(productRevision, elJP70xxDs000.Name)))
                        {
                            var elJP70xxDsA = list1.FirstOrDefault(p => p.Name == DataNameType.MnUnrms);
                            var elJP70xxDsB = list2.FirstOrDefault(p => p.Name == DataNameType.MnUnrms);
                            if (null != elJP70xxDsA &&
                                DMUtil.IsAlmostSame(elJP70xxDsA, elJP70xxDsB,
                                    GetSignificantOrDecimalDigits(productRevision, elJP70xxDsA.Name, true)))
                            {
                                var elJP70xxDsC = list1.FirstOrDefault(p => p.Name == DataNameType.Luft);
                                var elJP70xxDsD = list2.FirstOrDefault(p => p.Name == DataNameType.Luft);
                                if (null != elJP70xxDsC &&
                                    DMUtil.IsAlmostSame(elJP70xxDsC, elJP70xxDsD,
                                        GetSignificantOrDecimalDigits(productRevision, elJP70xxDsC.Name)))
                                {
                                    var elJP70xxDsE = list1.FirstOrDefault(p => p.Name == DataNameType.J);
                                    var elJP70xxDsF = list2.FirstOrDefault(p => p.Name == DataNameType.J);
                                    // J and Inrms pass compareDecimal true to both the precision
                                    // lookup and IsAlmostSame. For an ELJP70xx revision, J
                                    // therefore gets {4} instead of {2}, and MnUnrms above gets
                                    // {3}.
                                    if (null != elJP70xxDsE &&
                                        DMUtil.IsAlmostSame(elJP70xxDsE, elJP70xxDsF,
                                            GetSignificantOrDecimalDigits(productRevision, elJP70xxDsE.Name, true), false, false, null, true))
                                    {
                                        var elJP70xxDsG = list1.FirstOrDefault(p => p.Name == DataNameType.Inrms);
                                        var elJP70xxDsH = list2.FirstOrDefault(p => p.Name == DataNameType.Inrms);
                                        if (null != elJP70xxDsG)
                                        {
                                            return DMUtil.IsAlmostSame(elJP70xxDsG, elJP70xxDsH,
                                                GetSignificantOrDecimalDigits(productRevision, elJP70xxDsG.Name, true), false, false, null, true);
                                        }
                                    }
                                }
                            }
                        }
                        // Reached when any step of the chain above fails, so these revisions never
                        // fall through to the generic comparison.
                        return false;
                    }
                }

                // Generic chain for all other revisions, including an empty one. It compares
                // Feedback (precision {0}), MotorInductionCoefficient, PolePairs, J and Weight, in
                // that order.
                var pd001 = list1.FirstOrDefault(p => p.Name == DataNameType.Feedback);// Positionsdaten GEB-Typ
                var pd002 = list2.FirstOrDefault(p => p.Name == DataNameType.Feedback);// Positionsdaten GEB-Typ
                if (null != pd001 &&
                    DMUtil.IsAlmostSame(pd001, pd002, GetSignificantOrDecimalDigits(productRevision, pd001.Name)))
                {
                    var pd003 = list1.FirstOrDefault(p => p.Name == DataNameType.MotorInductionCoefficient);
                    var pd004 = list2.FirstOrDefault(p => p.Name == DataNameType.MotorInductionCoefficient);
                    if (null != pd003 &&
                        DMUtil.IsAlmostSame(pd003, pd004, GetSignificantOrDecimalDigits(productRevision, pd003.Name)))
                    {
                        var pd005 = list1.FirstOrDefault(p => p.Name == DataNameType.PolePairs);
                        var pd006 = list2.FirstOrDefault(p => p.Name == DataNameType.PolePairs);
                        if (null != pd005 &&
                            DMUtil.IsAlmostSame(pd005, pd006, GetSignificantOrDecimalDigits(productRevision, pd005.Name)))
                        {
                            var pd007 = list1.FirstOrDefault(p => p.Name == DataNameType.J);// Positionsdaten Motorträgheitsmoment
                            var pd008 = list2.FirstOrDefault(p => p.Name == DataNameType.J);// Positionsdaten Motorträgheitsmoment
                            if (null != pd007 &&
                                DMUtil.IsAlmostSame(pd007, pd008, GetSignificantOrDecimalDigits(productRevision, pd007.Name, true), false, false, null, true))
                            {
                                var pd009 = list1.FirstOrDefault(p => p.Name == DataNameType.Weight);
                                var pd010 = list2.FirstOrDefault(p => p.Name == DataNameType.Weight);
                                // Weight decides retVal here. With an AX5xxx revision its
                                // precision is {2} instead of {1}, because compareDecimal is false
                                // in this call.
                                retVal = null != pd009 &&
                                    DMUtil.IsAlmostSame(pd009, pd010, GetSignificantOrDecimalDigits(productRevision, pd009.Name));

                                // Inrms is an extra requirement only for a non-empty revision that
                                // matches none of ELJP72xx, ELM72xx and MO72xx. With an empty
                                // revision the Weight result stands.
                                if (retVal && !string.IsNullOrEmpty(productRevision) &&
                                    !Regex.IsMatch(productRevision, ELJP72xx) &&
                                    !Regex.IsMatch(productRevision, ELM72xx) &&
                                    !Regex.IsMatch(productRevision, MO72xx))
                                {
                                    var pd011 = list1.FirstOrDefault(p => p.Name == DataNameType.Inrms);
                                    var pd012 = list2.FirstOrDefault(p => p.Name == DataNameType.Inrms);
                                    retVal = null != pd011 &&
                                        DMUtil.IsAlmostSame(pd011, pd012, GetSignificantOrDecimalDigits(productRevision, pd011.Name));
                                }
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds the precision array handed to DMUtil.IsAlmostSame, starting from {2}.
        /// Feedback-type names get {0}, and the else-if chain below overrides the value per name,
        /// some with two entries. compareDecimal picks a finer entry for some families; for
        /// example, kT with an AX5xxx revision gives {2, 5} when it is true and {2, 2} when it is
        /// false.
        /// </summary>
        private static int[] GetSignificantOrDecimalDigits(string productRevision, DataNameType dt, bool compareDecimal = false)
        {
            int[] retVal = new int[] { 2 };
            if (DataNameType.Feedback == dt ||
                DataNameType.Feedback2Type == dt ||
                DataNameType.ElecType == dt ||
                DataNameType.Feedback2Kind == dt ||
                DataNameType.Feedback2 == dt)
            {
                retVal = new int[] { 0 };
            }

            // Feedback-type names are not in this chain, so their {0} is kept.
            if (DataNameType.Iprms == dt ||
                DataNameType.Current == dt)
            {
                retVal = new int[] { 1 };
            }
            else if (DataNameType.Weight == dt)
            {
                retVal = new int[] { 1 };
                if (!string.IsNullOrEmpty(productRevision) && Regex.IsMatch(productRevision, AX5xxx))
                {
                    retVal = new int[] { compareDecimal ? 6 : 2 };
                }
            }
            else if (DataNameType.Power == dt)
            {
                // Power keeps the default {2} unless the revision matches AX5xxx.
                if (!string.IsNullOrEmpty(productRevision) && Regex.IsMatch(productRevision, AX5xxx))
                {
                    retVal = new int[] { 0 };
                }
            }
            else if (DataNameType.Speed == dt ||
                     DataNameType.Speed2Rated == dt)
            {
                if (!string.IsNullOrEmpty(productRevision) && Regex.IsMatch(productRevision, AX5xxx))
                {
                    // Only the first entry depends on compareDecimal: an AX5xxx speed gives {3, 2}
                    // for a detailed compare and {2, 2} otherwise.
                    retVal = new int[] { compareDecimal ? 3 : 2, 2 };
                }
                else
                {
                    retVal = new int[] { 2, 2 };
                }
            }
            else if (DataNameType.Resolution == dt)
            {
                retVal = new int[] { 0, 0 };
            }
            else if (DataNameType.Position == dt)
            {
                retVal = new int[] { 0, 2 };
            }
            else if (DataNameType.kT == dt)
            {
                if (!string.IsNullOrEmpty(productRevision) && Regex.IsMatch(productRevision, AX5xxx))
                {
                    retVal = new int[] { 2, compareDecimal ? 5 : 2 };
                }
                else
                {
                    retVal = new int[] { 2, 2 };
                }
            }
            else if (DataNameType.Embergency == dt)
            {
                retVal = new int[] { 2, 2 };
            }
            else if (DataNameType.J == dt)
            {
                // J keeps {2} whatever compareDecimal is when the revision is empty or matches
                // none of ELJP72xx, ELJP70xx and ELJP74xx.
                if (!string.IsNullOrEmpty(productRevision))
                {
                    if (Regex.IsMatch(productRevision, ELJP72xx) || Regex.IsMatch(productRevision, ELJP70xx))
                    {
                        retVal = new int[] { compareDecimal ? 4 : 2 };
                    }
                    else if (Regex.IsMatch(productRevision, ELJP74xx))
                    {
                        retVal = new int[] { compareDecimal ? 5 : 2 };
                    }
                }
            }
            else if (DataNameType.MnUnrms == dt)
            {
                if (!string.IsNullOrEmpty(productRevision) && Regex.IsMatch(productRevision, ELJP70xx))
                {
                    retVal = new int[] { compareDecimal ? 3 : 2 };
                }
            }

            return retVal;
        }


        /// <summary>
        /// Returns the names of reference parameters whose counterpart in dmMotor differs, joined
        /// by "; ", for example "J; Weight". An empty string means either no difference or an input
        /// that lacks parameters or a database type. Parameters absent from dmMotor are skipped,
        /// not reported.
        /// </summary>
        public static string GetCompareDMMotorInDetails(string productRevision, DMMotorType referedDMMotor, DMMotorType dmMotor)
        {
            var sb = new StringBuilder();
            if (null != referedDMMotor && null != referedDMMotor.DatabaseParameters &&
                null != dmMotor && null != dmMotor.DatabaseParameters &&
                null != referedDMMotor.DatabaseType && null != dmMotor.DatabaseType)
            {
                foreach (var ref_dsPara in referedDMMotor.DatabaseParameters)
                {
                    var dsPara = dmMotor.DatabaseParameters.FirstOrDefault(p => p.Name == ref_dsPara.Name);
                    if (null != dsPara)
                    {
                        // A parameter whose comment on either side carries DM2CalculationFlag is
                        // left out of the comparison.
                        if (!((null != ref_dsPara.Comment && ref_dsPara.Comment.Value == TcDriveHelperBase.DM2CalculationFlag)) &&
                            !((null != dsPara.Comment && dsPara.Comment.Value == TcDriveHelperBase.DM2CalculationFlag)))
                        {
                            const bool compareDecimal = true;
                            // compareDecimal is true here, so the finer precision variants apply;
                            // for example, Weight on AX5xxx gets {6}.
                            var significantorDecimaldigits = GetSignificantOrDecimalDigits(productRevision, ref_dsPara.Name, compareDecimal);
                            if (null != ref_dsPara.Data)
                            {
                                // A reference whose Data has an empty value is skipped. The
                                // DataTable branch is reached only when Data is null.
                                if (!string.IsNullOrEmpty(ref_dsPara.Data.Value))
                                {
                                    char? replaceChar = null;
                                    if (dsPara.Name == DataNameType.FeedbackKind)
                                    {
                                        // For AX5xxx revisions, a FeedbackKind value in dmMotor
                                        // that starts with "AM", in any case, makes IsAlmostSame
                                        // receive 'x' as its replace character.
                                        if (null != dsPara.Data && null != dsPara.Data.Value && 
                                            !string.IsNullOrEmpty(productRevision) && Regex.IsMatch(productRevision, AX5xxx) &&
                                            dsPara.Data.Value.StartsWith("AM", true, System.Globalization.CultureInfo.InvariantCulture))
                                        {
                                            replaceChar = 'x';
                                        }
                                    }

                                    if (!DMUtil.IsAlmostSame(ref_dsPara, dsPara, significantorDecimaldigits, true, false, replaceChar, compareDecimal))
                                    {
                                        if (sb.Length > 0)
                                        {
                                            sb.Append(@"; ");
                                        }
                                        // Only the parameter name is recorded, not the differing
                                        // values.
                                        sb.Append(ref_dsPara.Name.ToString());
                                    }
                                }
                            }
                            else if (null != ref_dsPara.DataTable)
                            {
                                // Table parameters use the other flag pair (false, true) and no
                                // replace character.
                                if (!DMUtil.IsAlmostSame(ref_dsPara, dsPara, significantorDecimaldigits, false, true, null, compareDecimal))
                                {
                                    if (sb.Length > 0)
                                    {
                                        sb.Append(@"; ");
                                    }
                                    sb.Append(ref_dsPara.Name.ToString());
                                }
                            }
                        }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Refresh state of the TwinCAT I/O tree items that are corresponding to the drives in Drive Manager.
        /// </summary>
        /// <param name="driveRefs">List of drive references of a drive tree.</param>
        public void RefreshDisabled(List<DriveRefType> driveRefs)
        {
            // An exception at this level is reported and stops the remaining siblings. One thrown
            // in a nested call is caught there, so the parent's loop continues.
            try
            {
                if (null != driveRefs && driveRefs.Count > 0)
                {
                    foreach (DriveRefType dr in driveRefs)
                    {
                        if (null != dr.Data && null != dr.Data.TcLink)
                        {
                            // currentSysman is shared by every node. InitSysMan is called with the
                            // current drive's data whenever it is null or not ready, so it can be
                            // retried for each linked drive until it becomes ready.
                            if ((null == currentSysman || !currentSysman.IsReady))
                            {
                                InitSysMan(dr.Data);
                            }

                            if (null != currentSysman && currentSysman.IsReady)
                            {
                                // A drive with an empty IoItemPathName, or with no matching tree
                                // item, keeps its current Disabled value.
                                TcSmTreeItem item = !string.IsNullOrEmpty(dr.Data.TcLink.IoItemPathName) ?
                                    currentSysman.LookupTreeItem(dr.Data.TcLink.IoItemPathName) : null;

                                if(null != item)
                                {
                                    // An item counts as disabled when it is disabled itself or
                                    // through its parent, and Status takes the same value.
                                    dr.Data.Disabled = (item.Disabled == DISABLED_STATE.SMDS_DISABLED || item.Disabled == DISABLED_STATE.SMDS_PARENT_DISABLED);
                                    if (null != dr.Data.Status)
                                    {
                                        dr.Data.Status.IsTcIoItemDisabled = dr.Data.Disabled;
                                    }
                                }
                            }
                        }

                        // Children are visited whether or not this node has a link. A null Items
                        // list ends the recursion through the null check at the top.
                        this.RefreshDisabled(dr.Items);
                    }
                }
            }
            catch (Exception exp)
            {
                this.WriteReport(exp);
            }
        }

        /// <summary>
        /// Returns a map from channel index to display label for the drive's family. A null drive,
        /// an empty revision, an unknown family or an I/O type the family lacks all give an empty
        /// dictionary.
        /// </summary>
        public static Dictionary<int, string> GetDigitalIOs(TcDMDrive drvData, DigitalIoTypeType digitalIoType)
        {
            Dictionary<int, string> retVal = new Dictionary<int, string>();

            if (!string.IsNullOrEmpty(drvData?.ProductRevision))
            {
                // AX5xxx is tested first, so a revision that would also match a later pattern is
                // handled here. Its inputs 0 to 6 are labelled like their indices, and only this
                // family has an InOutput channel, 7.
                if (Regex.IsMatch(drvData.ProductRevision, AX5xxx))
                {
                    if (DigitalIoTypeType.Input == digitalIoType)
                    {
                        for (int i = 0; i < 7; i++)
                        {
                            retVal.Add(i, i.ToString());
                        }
                    }
                    else if (DigitalIoTypeType.InOutput == digitalIoType)
                    {
                        retVal.Add(7, "7");
                    }
                }
                else if (Regex.IsMatch(drvData.ProductRevision, AX8xxx) ||
                    Regex.IsMatch(drvData.ProductRevision, ELJP72xx) ||
                    Regex.IsMatch(drvData.ProductRevision, ELM72xx) ||
                    Regex.IsMatch(drvData.ProductRevision, ELJP74xx) ||
                    Regex.IsMatch(drvData.ProductRevision, ELJP70xx) ||
                    Regex.IsMatch(drvData.ProductRevision, EL7062) ||
                    Regex.IsMatch(drvData.ProductRevision, ASI8xxx)
                    )
                {
                    // Families in this group label from "1", so index 0 shows "1". AX8xxx has four
                    // inputs, the others two, and none of them lists InOutput channels.
                    if (Regex.IsMatch(drvData.ProductRevision, AX8xxx))
                    {
                        if (DigitalIoTypeType.Input == digitalIoType)
                        {
                            for (int i = 0; i < 4; i++)
                            {
                                retVal.Add(i, (i + 1).ToString());
                            }
                        }
                    }
                    else
                    {
                        if (DigitalIoTypeType.Input == digitalIoType)
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                retVal.Add(i, (i + 1).ToString());
                            }
                        }
                    }
                }
                else if (Regex.IsMatch(drvData.ProductRevision, AMI8xxx))
                {
                    if (DigitalIoTypeType.Input == digitalIoType)
                    {
                        int cnt = 2;
                        // A revision whose two digits after the hyphen are followed by "90" gets
                        // four inputs instead of two.
                        if (Regex.IsMatch(drvData.ProductRevision, @"^AMI8\d\d\d-\d\d90"))
                        {
                            cnt = 4;
                        }

                        for (int i = 0; i < cnt; i++)
                        {
                            retVal.Add(i, (i + 1).ToString());
                        }
                    }
                }
            }

            return retVal;
        }

    }
}
