/*
 * Writes a Bode plot model's frequency response to a semicolon-separated text file: a resolution
 * line, a point-count line, a column header, then one frequency/gain/phase row per point, with
 * numbers formatted in the TwinCAT logic's current culture.
 */
using CalreTra.TcDriveManagerLib;
using System;
using System.Text;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class AdvancedTuningBodeCSVExport : AdvancedTuningBodeExport
    {
        public AdvancedTuningBodeCSVExport(TwinCATLogic TcLogic, DMAdvancedTuningBodePlotModel bodePlotModel) : base(TcLogic, bodePlotModel) { }

        /// <summary>
        /// This function exports the gained bode plot values to a .csv
        /// </summary>
        public override bool export(string sFileName)
        {
            string sSeperator;
            int i;
            bool bSuccess;

            // A null model returns false before any file is created or touched.
            if (bodePlotModel != null)
            {
                sSeperator = ";";

                // Passing false overwrites any existing file, and the text is written as UTF-16.
                using (System.IO.TextWriter tw = new System.IO.StreamWriter(sFileName, false, Encoding.Unicode))
                {
                    tw.WriteLine("FreqResolution = " + bodePlotModel.FreqResolution.ToString(TcLogic.CurrentCulture));
                    tw.WriteLine(String.Format("FreqNumber = {0}", bodePlotModel.FreqNumber));
                    // The header ends with a separator but data rows do not.
                    tw.WriteLine("Frequency [Hz]" + sSeperator + "Magnitude [dB]" + sSeperator + "Phase [°]" + sSeperator);

                    // FreqNumber drives the loop, so FrequencyReponse must hold at least that many
                    // entries.
                    for (i = 0; i < bodePlotModel.FreqNumber; i++)
                    {
                        tw.WriteLine(bodePlotModel.FrequencyReponse[i].Frequency.ToString(TcLogic.CurrentCulture) + sSeperator +
                                       bodePlotModel.FrequencyReponse[i].Gain.ToString(TcLogic.CurrentCulture) + sSeperator +
                                       bodePlotModel.FrequencyReponse[i].Phase.ToString(TcLogic.CurrentCulture));
                    }
                    tw.Flush();
                    tw.Close();

                    // Writer exceptions propagate to the caller instead of producing false.
                    bSuccess = true;
                }
            }
            else
            {
                return false;
            }

            return bSuccess;
        }
    }
}
