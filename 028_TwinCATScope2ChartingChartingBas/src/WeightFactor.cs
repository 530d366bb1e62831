using System.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace TwinCAT.Scope2.Charting.ChartingBase 
{
    public class WeightFactor
    {
        /// <summary>
        /// Weightfactor for this measurement
        /// it indicates the weight on the Yaxis
        /// </summary>
        public float Factor 
        {
            get
            {
                return factor;
            }
            set
            {
                // Values outside 0..1 are silently ignored and the previous factor is kept.
                if(value>=0 && value<=1)
                {
                    factor = value;
                }
            }
        }
        /// <summary>
        /// Weather the weightfactor is defined by the series
        /// Values from 0 to 1 indicate how the weight should be proportioned
        /// for example on a chart with an y-axis range of 200... 
        /// with factor 0.5 this will range from 100 ... 300
        /// </summary>
        public bool Auto 
        {
            get
            {
                return auto;
            }
            set 
            {
                auto = value;
            }
        }

        /// <summary>
        /// -1 lies outside the 0..1 range the setter accepts, so it marks a factor never set.
        /// </summary>
        private float factor = -1;
        private bool auto = true;
        /// <summary>
        /// constructor
        /// </summary>
        public WeightFactor ()
        {           
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="factor">the factor to be used</param>
        public WeightFactor(float factor)
        {
            // Writes the field directly, so this constructor skips the 0..1 check and can store
            // any value.
            this.factor = factor;
            // A given factor means a fixed position, so automatic placement is switched off.
            auto = false;
        }
    }
}
