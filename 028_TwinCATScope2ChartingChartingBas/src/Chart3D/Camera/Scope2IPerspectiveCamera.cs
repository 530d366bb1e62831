/*
 * Defines a perspective camera by its eye, centre and up vectors, field of view, aspect ratio and
 * near and far distances. IAnimatingCamera adds only an animation flag.
 */
using System;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D.Camera
{
    public interface IPerspectiveCamera
    {
        DoubleVector3D CenterEyeVector { get; set;}
        DoubleVector3D OriginCenterVector { get; set;}
        DoubleVector3D UpVector { get; set;}

        double FieldOfView { get; set;}
        double AspectRatio { get; set;}

        double Near { get; set;}
        double Far { get; set;}
    }

    public interface IAnimatingCamera : IPerspectiveCamera
    {
        Boolean IsAnimating { get; set;}
    }
}
