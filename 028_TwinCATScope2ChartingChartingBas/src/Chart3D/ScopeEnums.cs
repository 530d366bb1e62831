/*
 * Numeric enums for fill, grid line style, axis orientation, camera movement and line caps in the
 * 3D chart.
 */
using System;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D {
    /// <summary>
    /// Every value is a multiple of 0x20, so the low five bits stay clear. The sequence jumps from
    /// 0x080 straight to 0x100.
    /// </summary>
    public enum FillMode {
        None                = 0x000,
        FromVerticalZero    = 0x020,    

        FromHorizontalZero  = 0x040,    
        FromCenter          = 0x060,    

        FromLeft            = 0x080,    

        FromRight           = 0x100,   
        FromTop             = 0x120,    
        FromBottom          = 0x140,    

        FromSource          = 0x160,    
    };

    public enum GridMode {
        None        = 0, 
        Solid       = 1,
        Dashed      = 2, 
        DashDot     = 3, 
        DashDotDot  = 4,
    };

    public enum AxisOrientation {
        Invalid = 0,
        X = 1,
        Y = 2,
        Z = 3,
    }

    [Flags()]
    public enum CameraMoveMode {
        None = 0,
        Orbit = 1,
        Panning = 2,

        DefaultOrbit = 16,
        DefaultPanning = 32,

        /// <summary>
        /// Default = 16 | 1 | 2 = 19, which covers both movement flags plus DefaultOrbit but not
        /// DefaultPanning.
        /// </summary>
        Default = DefaultOrbit | Orbit | Panning
    }

    public enum CapMode {
        None        = 0,
        Triangle    = 1,
        Square      = 2,
        Circle      = 3
    };
}
