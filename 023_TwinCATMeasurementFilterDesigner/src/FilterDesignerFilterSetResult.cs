/*
 * Combines several coefficient sets into one bode plot by concatenating their biquad coefficients
 * into a private FilterDesignerFilterSetCoeff and evaluating that as a single cascade. AddMember
 * and RemoveMember keep the member list and subscribe to or unsubscribe from each member's
 * coefficient, magnitude mode, lower limit and scale mode events. Each of these events, and every
 * membership change, reruns CalculateResultBodePlotOfList. That method derives shared settings
 * from the members, pushes them into the result set and copies its points below half the lowest
 * member sample rate into this object's _values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.FilterDesigner
{
    /// <summary>
    /// This class combines several filter sets into one overall bode plot.
    /// </summary>

    public class FilterDesignerFilterSetResult : FilterDesignerSetBase
    {
        /// <summary>
        /// Members in insertion order; AddMember rejects the same instance twice.
        /// </summary>
        List<FilterDesignerFilterSetCoeff> subMember = new List<FilterDesignerFilterSetCoeff>();
        /// <summary>
        /// Scratch object, overwritten with a fresh clone for each full filter set on every
        /// recalculation.
        /// </summary>
        FilterDesignerFilterSet cloneSubMebmer = new FilterDesignerFilterSet();

        FilterDesignerFilterSetCoeff resultSet = new FilterDesignerFilterSetCoeff();

        public FilterDesignerFilterSetResult()
        {
            // Manual mode is needed because LowerFrequencyLimit accepts assignments only in Manual
            // mode, and the merged limit is pushed in on every recalculation.
            resultSet.ScaleMode = EScaleMode.Manual;
            CalculateResultBodePlotOfList();
        }

        public void AddMember(FilterDesignerFilterSetCoeff add)
        {
            if (subMember.Contains(add))
            {
                // The message is a resource key and the parameter name is the member's Name.
                throw new System.ArgumentException("Exception_Message_MemberStillAdded", add.Name.ToString());

            }
            subMember.Add(add);
            add.TotalBiquad_Changed += new EventHandler(Add_TotalBiquad_Changed);
            add.MagnitudeModeChanged += new EventHandler(Add_MagnitudeModeChanged);
            add.LowerFrequencyLimitChanged += new EventHandler(Add_LowerFrequencyLimitChanged);
            add.ScaleModeChanged += new EventHandler(Add_ScaleModeChanged);
            // The newest member's magnitude mode becomes the combined one.
            resultSet.MagnitudeMode = add.MagnitudeMode;

            CalculateResultBodePlotOfList();
        }

        void Add_LowerFrequencyLimitChanged(object sender, EventArgs e)
        {
            CalculateResultBodePlotOfList();
        }

        void Add_TotalBiquad_Changed(object sender, EventArgs e)
        {
            CalculateResultBodePlotOfList();
        }

        void Add_MagnitudeModeChanged(object sender, EventArgs e)
        {
            // Only a differing mode triggers work; the resultSet assignment recomputes its points,
            // and the call then rebuilds this set's filtered values.
            if (resultSet.MagnitudeMode != ((FilterDesignerFilterSetCoeff)sender).MagnitudeMode)
            {
                resultSet.MagnitudeMode = ((FilterDesignerFilterSetCoeff)sender).MagnitudeMode;
                CalculateResultBodePlotOfList();
            }
        }

        void Add_ScaleModeChanged(object sender, EventArgs e)
        {
            CalculateResultBodePlotOfList();
        }

        public void RemoveMember(FilterDesignerFilterSetCoeff rem)
        {
            if (!subMember.Contains(rem))
            {
                throw new System.ArgumentException("Exception_Message_MemberNotFound", rem.Name.ToString());

            }
            subMember.Remove(rem);
            // Fresh delegates unsubscribe correctly because delegates to the same method and
            // target compare equal.
            rem.TotalBiquad_Changed -= new EventHandler(Add_TotalBiquad_Changed);
            rem.MagnitudeModeChanged -= new EventHandler(Add_MagnitudeModeChanged);
            rem.LowerFrequencyLimitChanged -= new EventHandler(Add_LowerFrequencyLimitChanged);
            rem.ScaleModeChanged -= new EventHandler(Add_ScaleModeChanged);

            CalculateResultBodePlotOfList();
        }

        public bool ExistMember(FilterDesignerFilterSetCoeff member)
        {
            if (subMember.Contains(member))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public List<FilterDesignerFilterSetCoeff> SubMemberList
        {
            get { return subMember; }
        }

        private void CalculateResultBodePlotOfList()
        {
            List<double> resultList = new List<double>();

            // With no members the start values survive, but every push into resultSet is guarded
            // by a member count, and tmpMin of 1e32 then keeps every point.
            double tmpMax = 1E-32;

            foreach (FilterDesignerFilterSetCoeff subF in subMember)
            {
                if (subF.SampleRate > tmpMax)
                {
                    tmpMax = subF.SampleRate;
                }
            }

            double tmpMin = 1E32;
            foreach (FilterDesignerFilterSetCoeff subF in subMember)
            {
                if (subF.SampleRate < tmpMin)
                {
                    tmpMin = subF.SampleRate;
                }
            }

            // The floor of 10 is the smallest count SupportPoints accepts.
            int tmpMaxPoints = 10;
            foreach (FilterDesignerFilterSetCoeff subF in subMember)
            {
                if (subF.SupportPoints > tmpMaxPoints)
                {
                    tmpMaxPoints = subF.SupportPoints;
                }
            }
            if (subMember.Count > 0)
            {
                resultSet.SupportPoints = tmpMaxPoints;
            }

            double tmpMinLFL = 1E31;
            foreach (FilterDesignerFilterSetCoeff subF in subMember)
            {
                if (subF.LowerFrequencyLimit < tmpMinLFL)
                {
                    tmpMinLFL = subF.LowerFrequencyLimit;
                }
            }
            if (subMember.Count > 0)
            {
                // This is checked against resultSet's sample rate from before this pass, since
                // SampleRate is set further down, so a value at or above half that rate is
                // dropped.
                resultSet.LowerFrequencyLimit = tmpMinLFL;
            }

            foreach (FilterDesignerFilterSetCoeff fCoeffS in subMember)
            {
                if (!(fCoeffS is FilterDesignerFilterSet))
                {
                    // in coeff mode
                    resultList.AddRange(fCoeffS.TotalBiquad_Float.ToList());
                }
                else
                {
                    // A full filter set is cloned so the member stays untouched. Its coefficients
                    // are read after the clone is recalculated and its SampleRate is set to the
                    // highest member rate.
                    cloneSubMebmer = (FilterDesignerFilterSet)fCoeffS.Clone();
                    cloneSubMebmer.Calculate();
                    cloneSubMebmer.SampleRate = tmpMax;
                    resultList.AddRange(cloneSubMebmer.TotalBiquad_Float.ToList());
                }
            }

            if (subMember.Count > 0)
            {
                // This goes through the setter that records an undo command whenever the rate
                // changes.
                resultSet.SampleRate = tmpMax;
            }

            if (subMember.Count == 0)
            {
                resultSet.TotalBiquad_Float = new double[0];
            }
            else
            {
                resultSet.TotalBiquad_Float = resultList.ToArray();
            }

            List<FilterDesignerResultValue> newResValList = new List<FilterDesignerResultValue>();
            for (int idVal = 0; idVal < resultSet.Values.Count; idVal++)
            {
                // Only points below the lowest member's Nyquist frequency are kept. For example,
                // members at 10000 and 20000 Hz are evaluated together at 20000 Hz, and points
                // from 5000 Hz upward are dropped.
                if (resultSet.Values[idVal].Frequency < tmpMin / 2)
                {
                    FilterDesignerResultValue newVal = new FilterDesignerResultValue();
                    newVal.Frequency = resultSet.Values[idVal].Frequency;
                    newVal.Gain = resultSet.Values[idVal].Gain;
                    newVal.Phase = resultSet.Values[idVal].Phase;
                    newResValList.Add(newVal);
                }
            }

            _values = new List<FilterDesignerResultValue>(newResValList);

            base.Calculate();

        }

    }
}
