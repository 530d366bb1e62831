/*
 * Writes a measured frequency response into a copy of a bode project template as XML. The abstract
 * base holds the plot model and TwinCATLogic that an export needs, and it defines export as the
 * single entry point that reports success. The project export loads the template from a path
 * relative to the working directory. It finds the plot, its first data set and the Values list,
 * then replaces the values with one element per response point. It widens the axis limits to round
 * steps, writes Kp and Tn into the titles and parameter fields, and saves to the given file. A
 * null input, a missing template file, a missing plot, set or Values node, or an empty response
 * ends the export with false before anything is saved.
 */
using CalreTra.TcDriveManagerLib;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// exports an advanced tuning bode plot.
    /// </summary>
    public abstract class AdvancedTuningBodeExport
    {
        /// <summary>
        /// Source of the FrequencyReponse points written into the project; when it is null, export
        /// returns false.
        /// </summary>
        protected DMAdvancedTuningBodePlotModel bodePlotModel;
        /// <summary>
        /// Supplies CurrentCulture for the readable title; when it is null, export also returns
        /// false.
        /// </summary>
        protected TwinCATLogic TcLogic;

        /// <summary>
        /// export to the given file
        /// </summary>
        /// <param name="sFileName">reference to the file name</param>
        /// <returns>If the export succeed (true) or false</returns>
        public abstract bool export(string sFileName);

        /// <summary>
        /// Both arguments are stored as given; the null checks happen in the export implementation.
        /// </summary>
        public AdvancedTuningBodeExport(TwinCATLogic TcLogic, DMAdvancedTuningBodePlotModel bodePlotModel)
        {
            this.TcLogic = TcLogic;
            this.bodePlotModel = bodePlotModel;
        }
    }

    /// <summary>
    /// Exports the diagram to a bode project (*.tcbodeproj).
    /// </summary>
    /// <remarks>Used the given template and update the data (plot limits, taken parameter (KP, KPN, TNN))</remarks>
    public class AdvancedTuningBodeProjectExport : AdvancedTuningBodeExport
    {
        /// <summary>
        /// Relative path, so File.Exists and Load resolve it against the current working directory.
        /// </summary>
        private static readonly string sBodeTemplate = Path.Combine("ScopeTemplates", "Bode Project.tcbodeproj");
        /// <summary>
        /// Controller gain and integral time written into the project and its title; they are
        /// passed in by the caller, not read from the plot model.
        /// </summary>
        private float fKp;
        private float fTn;

        public AdvancedTuningBodeProjectExport(TwinCATLogic TcLogic, DMAdvancedTuningBodePlotModel bodePlotModel, float fKp, float fTn) : base(TcLogic,bodePlotModel)
        {
            this.fKp = fKp;
            this.fTn = fTn;
        }

        /// <summary>
        /// Creates the bode project xml and modifies it to current measurement results. 
        /// </summary>
        /// <param name="sFileName">file name binding to export</param>
        public override bool export(string sFileName)
        {
            // Checked before loading, so a missing template yields false instead of an exception
            // from XmlDocument.Load.
            if(bodePlotModel == null || TcLogic == null || !File.Exists(sBodeTemplate))
            {
                return false;
            }

            // prepare template
            XmlDocument bodePlot = new XmlDocument();
            bodePlot.Load(sBodeTemplate);


            // Update xml from template
            XmlNode PlotNode = bodePlot.SelectSingleNode("//Plots/BodePlotSerializable");

            if(PlotNode == null)
            {
                return false;
            }

            // Only the first child of Sets receives the data; any further sets in the template are
            // saved unchanged.
            XmlNode SetNode = PlotNode.SelectSingleNode("Sets").FirstChild;
            if(SetNode == null)
            {
                return false;
            }
            XmlNode ValuesNode = SetNode.SelectSingleNode("Values");
            if(ValuesNode == null)
            {
                return false;
            }

            // RemoveAll drops the template's sample values and any attributes on Values, so only
            // the measured points remain.
            ValuesNode.RemoveAll();

            // calculate Limits an fill in the values
            if(bodePlotModel.FrequencyReponse != null && bodePlotModel.FrequencyReponse.Length > 0)
            {
                // calculate Limits
                double dGainMax = bodePlotModel.FrequencyReponse[0].Gain;
                // Seeding every extreme with the first point keeps the min and max valid whatever
                // the sign of the data; the loop then revisits index 0 without changing them.
                double dGainMin = bodePlotModel.FrequencyReponse[0].Gain;
                double dPhaseMax = bodePlotModel.FrequencyReponse[0].Phase;
                double dPhaseMin = bodePlotModel.FrequencyReponse[0].Phase;
                double dMaxFrequency = bodePlotModel.FrequencyReponse[0].Frequency;
                for (int i = 0; i < bodePlotModel.FrequencyReponse.Length; i++)
                {
                    // Kennlinienwerte in das Gesamtwertebild laden
                    double dFrequency = bodePlotModel.FrequencyReponse[i].Frequency;
                    double dGain = bodePlotModel.FrequencyReponse[i].Gain;
                    double dPhase = bodePlotModel.FrequencyReponse[i].Phase;

                    dMaxFrequency = dFrequency > dMaxFrequency ? dFrequency : dMaxFrequency;
                    dPhaseMin = dPhase < dPhaseMin ? dPhase : dPhaseMin;
                    dPhaseMax = dPhase > dPhaseMax ? dPhase : dPhaseMax;
                    dGainMin = dGain < dGainMin ? dGain : dGainMin;
                    dGainMax = dGain > dGainMax ? dGain : dGainMax;


                    // fill values in document
                    XmlNode BodeResultValue = bodePlot.CreateNode(XmlNodeType.Element, "BodeResultValue", null);
                    XmlNode Frequency = bodePlot.CreateNode(XmlNodeType.Element, "Frequency", null);
                    Frequency.InnerText = dFrequency.ToString(CultureInfo.InvariantCulture);
                    BodeResultValue.AppendChild(Frequency);
                    XmlNode ProcessGain = bodePlot.CreateNode(XmlNodeType.Element, "ProcessGain", null);
                    ProcessGain.InnerText = dGain.ToString(CultureInfo.InvariantCulture);
                    BodeResultValue.AppendChild(ProcessGain);
                    XmlNode ProcessPhase = bodePlot.CreateNode(XmlNodeType.Element, "ProcessPhase", null);
                    ProcessPhase.InnerText = dPhase.ToString(CultureInfo.InvariantCulture);
                    BodeResultValue.AppendChild(ProcessPhase);
                    ValuesNode.AppendChild(BodeResultValue);
                }

                // update limits
                int iGainMin = (int)(Math.Floor(dGainMin / 15) * 15);
                int iGainMax = (int)(Math.Ceiling(dGainMax / 15) * 15);
                int iPhaseMin = (int)(Math.Floor(dPhaseMin / 15) * 15);
                int iPhaseMax = (int)(Math.Ceiling(dPhaseMax / 15) * 15);
                // Frequency rounds up to the next 100; for example, 1234 Hz gives ceil(12.34)*100
                // = 1300, and that value goes into every MaxFrequency field of both the plot and
                // the set.
                int iMaxFrequency = (int)(Math.Ceiling((double)dMaxFrequency / (double)100) * 100); 
                // Each named child must exist in the template, because SelectSingleNode returns
                // null for a missing one and the assignment then throws instead of returning
                // false.
                PlotNode.SelectSingleNode("GainMin").InnerText = iGainMin.ToString();
                PlotNode.SelectSingleNode("GainMax").InnerText = iGainMax.ToString();
                PlotNode.SelectSingleNode("PhaseMin").InnerText = iPhaseMin.ToString();
                PlotNode.SelectSingleNode("PhaseMax").InnerText = iPhaseMax.ToString();
                PlotNode.SelectSingleNode("MaxFrequency").InnerText = iMaxFrequency.ToString();
                SetNode.SelectSingleNode("MaxFrequency").InnerText = iMaxFrequency.ToString();
                PlotNode.SelectSingleNode("MaxFrequencyVelo").InnerText = iMaxFrequency.ToString();
                PlotNode.SelectSingleNode("MaxFrequencyTorque").InnerText = iMaxFrequency.ToString();
                PlotNode.SelectSingleNode("MaxFrequencyPosition").InnerText = iMaxFrequency.ToString();

                // update names and parameter values
                string sName = "data (kp:" + fKp.ToString(TcLogic.CurrentCulture)
                    + " Tn:" + fTn.ToString(TcLogic.CurrentCulture) + ")";
                PlotNode.SelectSingleNode("Title").InnerText = sName;
                SetNode.SelectSingleNode("Title").InnerText = sName;
                PlotNode.SelectSingleNode("Name").InnerText = sName;
                SetNode.SelectSingleNode("Name").InnerText = sName;
                PlotNode.SelectSingleNode("ProportionalGain").InnerText = fKp.ToString(CultureInfo.InvariantCulture);
                SetNode.SelectSingleNode("ProportionalGain").InnerText = fKp.ToString(CultureInfo.InvariantCulture);
                PlotNode.SelectSingleNode("IntegralTime").InnerText = fTn.ToString(CultureInfo.InvariantCulture);
                SetNode.SelectSingleNode("IntegralTime").InnerText = fTn.ToString(CultureInfo.InvariantCulture);

                // Save overwrites an existing file at sFileName, and IO errors propagate to the
                // caller.
                bodePlot.Save(sFileName);
                return true;
            }

            // Reached when the response is null or empty: nothing is saved and the caller gets
            // false.
            return false;
        }
    }
}
