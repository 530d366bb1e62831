/*
 * Keys SI prefixes to their powers of ten: each member is the exponent of ten it stands for, so
 * kilo = 3 means 1000 and milli = -3 means 0.001; steps are 3 apart except from milli to kilo.
 */
using System.Xml.Serialization;

namespace TwinCAT.Scope2.Communications
{
    public enum eUnitPrefix
    {
        yocto = -24, 
        zepto = -21, 
        atto = -18, 
        femto = -15, 
        pico = -12, 
        nano = -9, 
        micro = -6, 
        milli = -3,
        centi = -2,
        deci = -1,
        none = 0, 
        deka = 1, 
        hecto = 2, 
        kilo = 3, 
        mega = 6, 
        giga = 9, 
        tera = 12, 
        peta = 15, 
        exa = 18, 
        zetta = 21, 
        yotta = 24
    }
}
