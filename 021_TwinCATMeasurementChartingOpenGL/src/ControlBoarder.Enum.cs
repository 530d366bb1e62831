/*
 * Flag enums name the faces, corners and edges of a box-shaped border. Each member is its own bit,
 * so members combine with bitwise OR and can be tested with HasFlag. In each enum, All is the
 * union of every member.
 */
using System;

namespace TwinCAT.Measurement.Charting.Open_GL
{
    /// <summary>
    /// 画坐标的边，角。
    /// </summary>
    [Flags]
    public enum CanvasBorderArea
    {
        None = 0,
        Ground = 1,
        Top = 2,
        Left = 4,
        Front = 8,
        Right = 16,
        Back = 32,
        All = Ground | Top | Left | Front | Right | Back
    }
    /// <summary>
    /// 边框的拐角
    /// </summary>
    [Flags]
    public enum CanvasBorderCorner
    {
        None = 0,

        A = 1,
        B = 2,
        /// <summary>
        /// C uses 128 rather than the next bit, 4. Bit order therefore does not follow letter
        /// order, so flags must be tested by name rather than by position.
        /// </summary>
        C = 128,
        D = 4,

        E = 8,
        F = 16,
        G = 32,
        H = 64,

        All = A | B | C | D | E | F | G | H
    }
    /// <summary>
    /// 边框边
    /// </summary>
    [Flags]
    public enum CanvasBorderEdge
    {
        None = 0,

        /// <summary>
        /// There are twelve edge bits: four on the ground face, four on the top face, and four
        /// vertical edges between them.
        /// </summary>
        FrontGround = 1,
        RightGround = 2,
        BackGround = 4,
        LeftGround = 8,

        FrontTop = 16,
        RightTop = 32,
        BackTop = 64,
        LeftTop = 128,

        FrontLeft = 256,
        FrontRight = 512,
        BackRight = 1024,
        BackLeft = 2048,

        All = FrontGround | RightGround | BackGround | LeftGround | FrontTop | RightTop | BackTop | LeftTop | FrontLeft | FrontRight | BackRight | BackLeft
    }
}
