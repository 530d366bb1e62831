/*
 * Draws the whole Sequence of a FusionChannel as one overview series, recomputed on the control's
 * thread whenever the data changes. Points are plotted against evenly spaced positions that start
 * at FirstIndex and step by IndexSpacing. The base sequence presenter is built with fixed
 * arguments, and marks are blocked on each attached GraphPresenter for as long as it is attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using LinestateIndexPair = TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal class ChannelPresenter_FusionOverview : ChannelPresenter_Sequence
    {
        public ChannelPresenter_FusionOverview(Channel channel, long resolution) : base(channel, 1, resolution, 0)
        {
        }

        internal override void AddGraphPresenter(GraphPresenter graphPresenter)
        {
            // PreventMarks is set after the base registration and cleared before the base removal,
            // so the flag holds only while the presenter belongs to this channel.
            base.AddGraphPresenter(graphPresenter);
            graphPresenter.PreventMarks = true;
        }

        internal override void RemoveGraphPresenter(GraphPresenter graphPresenter)
        {
            graphPresenter.PreventMarks = false;
            base.RemoveGraphPresenter(graphPresenter);
        }

        /// <summary>
        /// Updates with the Insert option are ignored; every other update redraws the full sequence
        /// instead of merging changes. An empty sequence clears the graph and fixes the X range to
        /// 0..1.
        /// </summary>
        protected override void UpdateGraph(UpdateDataSequenceEventArgs e)
        {
            Invoke((MethodInvoker)delegate ()
            {
                FusionChannel fchannel = Channel as FusionChannel;
                if (fchannel != null && Graph != null)
                {
                    Sequence sequenz = fchannel.ContainedAcquisitions.OfType<Sequence>().FirstOrDefault();
                    if (sequenz != null && e.ModifyOption != DataModifyOptions.Insert)
                    {
                        if (sequenz.Data.Count > 0)
                        {
                            // ToList takes a copy of the sequence data, and the conversion and
                            // line-state computation then work on that copy.
                            List<object> values = ((List<object>)(sequenz.Data)).ToList();
                            List<ChartValue> chartValues = values.ConvertAll(ValueConverter);

                            List<double> chartIndicies = new List<double>();
                            // Positions are FirstIndex + k * IndexSpacing, one for each value. For
                            // example, FirstIndex 10, spacing 0.5 and three values give 10, 10.5
                            // and 11.
                            double val = fchannel.FirstIndex;
                            while (chartIndicies.Count < chartValues.Count)
                            {
                                chartIndicies.Add(val);
                                val += fchannel.IndexSpacing;
                            }
                            LinestateIndexPair[] lines = ConverterValuesToLineStateIndexPair(values);

                            // The graph is cleared first, so AddRange replaces the previous
                            // overview instead of extending it.
                            Graph.ClearValues();
                            Graph.AddRange(chartIndicies, chartValues, lines);
                        }
                        else
                        {
                            Graph.ClearValues();
                            Graph.XExtreme = new ValueRange(0, 1);
                        }
                    }
                }
            });
        }
    }
}
