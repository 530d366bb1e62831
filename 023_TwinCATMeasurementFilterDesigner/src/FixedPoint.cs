using System;
using System.Collections.Generic;

namespace TwinCAT.Measurement.FilterDesigner
{
    /// <summary>
    /// Summary description for FixedPoint
	/// </summary>
	public class FixedPoint
    {

        /// <summary>
        /// TINY and BIG are the int32 limits; BIG also marks an error in FixedToFloat.
        /// </summary>
        static int TINY = Int32.MinValue;
        static int BIG = Int32.MaxValue;

        //Convert a double to integer format (32 bit)          
        static double scale = 0x40000000;

        public static int[] Convert(double[] thisvalue, int thisbase, int thisorder)
        {

		int[] newint = new int[thisvalue.Length];
        // Base and order set the scale, e.g. base 2 with order 30 gives 1073741824; casting a
        // product outside int range gives an undefined value.
        scale = System.Math.Pow(thisbase, thisorder);	
		for(int i=0;i<thisvalue.Length;i++)
		{
 			newint[i]= (int) (thisvalue[i] *scale);
		}
		
		return newint;
	}

    // Equivalent to CONVERT TO THIS FORMAT
    public static int Convert(float thisvalue, int thisbase, int thisorder)
    {
        int newint = TINY;

        scale = System.Math.Pow(thisbase, thisorder);

        //bring in a check to see if conversion will attain maximum value
        if (BIG < System.Math.Round((thisvalue * scale)))
        {
            newint = BIG;
        }
        else
        {
            newint = (int)(thisvalue * scale);
        }
          return newint;
    }

    public static int ConvertSE(double thisvalue, int thisbase, int thisorder)
    {

        int newint = TINY;

        //System.Math.Pow(double,double): d The number raised to the exponent.
        scale = System.Math.Pow(thisbase, thisorder);

        //bring in a check to see if conversion will attain maximum value
        // System.Math.Round(double): Return value: The integer nearest a, half away from zero.         
        if (BIG < System.Math.Round((thisvalue * scale)))
        {
            newint = BIG;
        }
        else
        {
            newint = (int)(thisvalue * scale);
        }

        return newint;
    }
    //Convert a double to fixed point
    public static int ConvertDoubleToFixedPt(double thisvalue)
    {
        int newint = TINY;

        //bring in a check to see if conversion will attain maximum value
        // System.Math.Round(double): Return value: The integer nearest a, half away from zero.         
        if (BIG < System.Math.Round((thisvalue * scale)))
        {
            newint = BIG;
        }
        else
        {
            newint = (int)(thisvalue * scale);
        }
         return newint;
    }

    public static double[] FixedToFloat(int[] intArr)
    {
        double[] tempArr = new double[intArr.Length];
        for (int i = 0; i < tempArr.Length; i++)
        {
           // Int32.MaxValue reads back as 2.0 instead of its scaled value.
           if( intArr[i] == BIG)
            {
              //TcFilterCoeffClr.Math2.calculateFRFNSS gives 0x7fffffff if there is an error		  
                  tempArr[i] = 2;
            }
            else
            {
                // Divides by the current shared scale, so it must match the scale used to encode
                // the values.
                tempArr[i] = intArr[i] / scale;
            }
        }
        return tempArr;
    }

    //Transform the float filter coefficient array to fixed point format   
    public static int[] FloatToFixed(double[] arr)
    {
        int[] fixedarr = new int[arr.Length];
        for (int i = 0; i < arr.Length; i++)
        {
            fixedarr[i] = FixedPoint.ConvertDoubleToFixedPt(arr[i]);
        }
        return fixedarr;
    }

    //Convert array to Biquads
    public static List<Biquad> DoulbeArrToBiquadListIIR(double[] arr)
    {
        List<Biquad> coeffArr = new List<Biquad>();
        int rem = arr.Length % 6;

        //Get the number of iterations
        int quot = (arr.Length - rem) / 6;
        for (int i = 0; i < quot; i++)
        {
            Biquad biquad;
            biquad.G = arr[i * 6 + 0];
            biquad.b0 = arr[i * 6 + 1];
            biquad.b1 = arr[i * 6 + 2];
            biquad.b2 = arr[i * 6 + 3];
            biquad.a0 = 1;
            biquad.a1 = arr[i * 6 + 4];
            biquad.a2 = arr[i * 6 + 5];
            coeffArr.Add(biquad);
        }
        return coeffArr;
    }




    /// <summary>
    /// Inverse of the six-value layout; a0 is not stored.
    /// </summary>
    public static double[] BiquadListToDoubleArray(List<Biquad> list)
    {
        double[] tempArr = new double[list.Count * 6];
        for (int i = 0; i < list.Count; i++)
        {
            tempArr[i * 6 + 0] = list[i].G;
            tempArr[i * 6 + 1] = list[i].b0;
            tempArr[i * 6 + 2] = list[i].b1;
            tempArr[i * 6 + 3] = list[i].b2;
            tempArr[i * 6 + 4] = list[i].a1;
            tempArr[i * 6 + 5] = list[i].a2;
        }
        return tempArr;
    }

    /// <summary>
    /// Same layout, but each value is encoded at the current shared scale.
    /// </summary>
    public static int[] BiquadListToFixedPtArray(List<Biquad> list)
    {
        int[] tempArr = new int[list.Count * 6];
        for (int i = 0; i < list.Count; i++)
        {
            tempArr[i * 6 + 0] = ConvertDoubleToFixedPt(list[i].G);
            tempArr[i * 6 + 1] = ConvertDoubleToFixedPt(list[i].b0);
            tempArr[i * 6 + 2] = ConvertDoubleToFixedPt(list[i].b1);
            tempArr[i * 6 + 3] = ConvertDoubleToFixedPt(list[i].b2);
            tempArr[i * 6 + 4] = ConvertDoubleToFixedPt(list[i].a1);
            tempArr[i * 6 + 5] = ConvertDoubleToFixedPt(list[i].a2);
        }
        return tempArr;
    }
    }
}
