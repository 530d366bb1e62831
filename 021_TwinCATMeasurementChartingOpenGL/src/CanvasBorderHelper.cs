namespace TwinCAT.Measurement.Charting.Open_GL
{
    /// <summary>
    /// Extension helpers that turn a set of chart-box faces into the edges and corners they touch.
    /// Each helper tests every single flag on its own and ORs the results, so a combined input such
    /// as Ground | Front yields the union of both faces.
    /// </summary>
    public static class CanvasBorderHelper
    {
        /// <summary>
        /// Returns the union of the edges bordering every face flagged in Area. None, or a value
        /// with no face flag set, gives CanvasBorderEdge.None.
        /// </summary>
        public static CanvasBorderEdge EdgeFromArea(this CanvasBorderArea Area)
        {
            CanvasBorderEdge r = CanvasBorderEdge.None;

            // Each face is tested as a whole flag here, because the single-face mapper below only
            // recognises exact single values and sends a combined value to its default branch.
            if ((Area & CanvasBorderArea.Ground) == CanvasBorderArea.Ground)
            {
                r |= EdgeFromSingleArea(CanvasBorderArea.Ground);
            }
            if ((Area & CanvasBorderArea.Back) == CanvasBorderArea.Back)
            {
                r |= EdgeFromSingleArea(CanvasBorderArea.Back);
            }
            if ((Area & CanvasBorderArea.Top) == CanvasBorderArea.Top)
            {
                r |= EdgeFromSingleArea(CanvasBorderArea.Top);
            }
            if ((Area & CanvasBorderArea.Front) == CanvasBorderArea.Front)
            {
                r |= EdgeFromSingleArea(CanvasBorderArea.Front);
            }
            if ((Area & CanvasBorderArea.Left) == CanvasBorderArea.Left)
            {
                r |= EdgeFromSingleArea(CanvasBorderArea.Left);
            }
            if ((Area & CanvasBorderArea.Right) == CanvasBorderArea.Right)
            {
                r |= EdgeFromSingleArea(CanvasBorderArea.Right);
            }

            return r;
        }

        /// <summary>
        /// Returns the union of the corners taken from every face flagged in Area, using the
        /// per-face table in CornerFromSingleArea.
        /// </summary>
        public static CanvasBorderCorner CornerFromArea(this CanvasBorderArea Area)
        {
            CanvasBorderCorner r = CanvasBorderCorner.None;

            if ((Area & CanvasBorderArea.Ground) == CanvasBorderArea.Ground)
            {
                r |= CornerFromSingleArea(CanvasBorderArea.Ground);
            }
            if ((Area & CanvasBorderArea.Back) == CanvasBorderArea.Back)
            {
                r |= CornerFromSingleArea(CanvasBorderArea.Back);
            }
            if ((Area & CanvasBorderArea.Top) == CanvasBorderArea.Top)
            {
                r |= CornerFromSingleArea(CanvasBorderArea.Top);
            }
            if ((Area & CanvasBorderArea.Front) == CanvasBorderArea.Front)
            {
                r |= CornerFromSingleArea(CanvasBorderArea.Front);
            }
            if ((Area & CanvasBorderArea.Left) == CanvasBorderArea.Left)
            {
                r |= CornerFromSingleArea(CanvasBorderArea.Left);
            }
            if ((Area & CanvasBorderArea.Right) == CanvasBorderArea.Right)
            {
                r |= CornerFromSingleArea(CanvasBorderArea.Right);
            }

            return r;
        }

        /// <summary>
        /// Returns the union of the corners taken from every edge flagged in Edge. The twelve edges
        /// are tested one at a time, because CornerFromSingleEdge only accepts exact single values.
        /// </summary>
        public static CanvasBorderCorner CornerFromEdge(this CanvasBorderEdge Edge)
        {
            CanvasBorderCorner r = CanvasBorderCorner.None;

            if (Edge.IsFlagged(CanvasBorderEdge.FrontGround))
            {
                r |= CornerFromSingleEdge(CanvasBorderEdge.FrontGround);
            }
            if (Edge.IsFlagged(CanvasBorderEdge.FrontLeft))
            {
                r |= CornerFromSingleEdge(CanvasBorderEdge.FrontLeft);
            }
            if (Edge.IsFlagged(CanvasBorderEdge.FrontTop))
            {
                r |= CornerFromSingleEdge(CanvasBorderEdge.FrontTop);
            }
            if (Edge.IsFlagged(CanvasBorderEdge.FrontRight))
            {
                r |= CornerFromSingleEdge(CanvasBorderEdge.FrontRight);
            }
            if (Edge.IsFlagged(CanvasBorderEdge.BackGround))
            {
                r |= CornerFromSingleEdge(CanvasBorderEdge.BackGround);
            }
            if (Edge.IsFlagged(CanvasBorderEdge.BackLeft))
            {
                r |= CornerFromSingleEdge(CanvasBorderEdge.BackLeft);
            }
            if (Edge.IsFlagged(CanvasBorderEdge.BackTop))
            {
                r |= CornerFromSingleEdge(CanvasBorderEdge.BackTop);
            }
            if (Edge.IsFlagged(CanvasBorderEdge.BackRight))
            {
                r |= CornerFromSingleEdge(CanvasBorderEdge.BackRight);
            }
            if (Edge.IsFlagged(CanvasBorderEdge.LeftGround))
            {
                r |= CornerFromSingleEdge(CanvasBorderEdge.LeftGround);
            }
            if (Edge.IsFlagged(CanvasBorderEdge.LeftTop))
            {
                r |= CornerFromSingleEdge(CanvasBorderEdge.LeftTop);
            }
            if (Edge.IsFlagged(CanvasBorderEdge.RightGround))
            {
                r |= CornerFromSingleEdge(CanvasBorderEdge.RightGround);
            }
            if (Edge.IsFlagged(CanvasBorderEdge.RightTop))
            {
                r |= CornerFromSingleEdge(CanvasBorderEdge.RightTop);
            }
            return r;
        }

        /// <summary>
        /// Maps exactly one face to its four bordering edges. All is matched only when it is passed
        /// as that exact value, and any other combination falls to default and yields None, so
        /// callers must split combined flags first.
        /// </summary>
        private static CanvasBorderEdge EdgeFromSingleArea(CanvasBorderArea Area)
        {
            switch (Area)
            {
                case CanvasBorderArea.None:
                    {
                        return CanvasBorderEdge.None;
                    }
                // Each face shares one edge with each of the four faces next to it. For example,
                // Ground and Front share FrontGround, so that edge appears in both entries.
                case CanvasBorderArea.Ground:
                    {
                        return CanvasBorderEdge.FrontGround | CanvasBorderEdge.RightGround | CanvasBorderEdge.BackGround | CanvasBorderEdge.LeftGround;
                    }
                case CanvasBorderArea.Top:
                    {
                        return CanvasBorderEdge.FrontTop | CanvasBorderEdge.RightTop | CanvasBorderEdge.BackTop | CanvasBorderEdge.LeftTop;
                    }
                case CanvasBorderArea.Left:
                    {
                        return CanvasBorderEdge.LeftGround | CanvasBorderEdge.LeftTop | CanvasBorderEdge.FrontLeft | CanvasBorderEdge.BackLeft;
                    }
                case CanvasBorderArea.Front:
                    {
                        return CanvasBorderEdge.FrontGround | CanvasBorderEdge.FrontTop | CanvasBorderEdge.FrontLeft | CanvasBorderEdge.FrontRight;
                    }
                case CanvasBorderArea.Right:
                    {
                        return CanvasBorderEdge.RightGround | CanvasBorderEdge.RightTop | CanvasBorderEdge.FrontRight | CanvasBorderEdge.BackRight;
                    }
                case CanvasBorderArea.Back:
                    {
                        return CanvasBorderEdge.BackGround | CanvasBorderEdge.BackTop | CanvasBorderEdge.BackRight | CanvasBorderEdge.BackLeft;
                    }
                case CanvasBorderArea.All:
                    {
                        return CanvasBorderEdge.All;
                    }
                default:
                    {
                        return CanvasBorderEdge.None;
                    }
            }
        }

        /// <summary>
        /// Maps exactly one face to a corner set using the fixed table below. Combined values fall
        /// to default and yield None.
        /// </summary>
        private static CanvasBorderCorner CornerFromSingleArea(CanvasBorderArea Area)
        {
            switch (Area)
            {
                case CanvasBorderArea.None:
                    {
                        return CanvasBorderCorner.None;
                    }
                case CanvasBorderArea.Ground:
                    {
                        return CanvasBorderCorner.A | CanvasBorderCorner.B | CanvasBorderCorner.C | CanvasBorderCorner.D;
                    }
                case CanvasBorderArea.Top:
                    {
                        return CanvasBorderCorner.E | CanvasBorderCorner.F | CanvasBorderCorner.G | CanvasBorderCorner.H;
                    }
                case CanvasBorderArea.Left:
                    {
                        return CanvasBorderCorner.A | CanvasBorderCorner.D | CanvasBorderCorner.E | CanvasBorderCorner.H;
                    }
                case CanvasBorderArea.Front:
                    {
                        return CanvasBorderCorner.A | CanvasBorderCorner.B | CanvasBorderCorner.E | CanvasBorderCorner.F;
                    }
                case CanvasBorderArea.Right:
                    {
                        return CanvasBorderCorner.B | CanvasBorderCorner.C | CanvasBorderCorner.F | CanvasBorderCorner.G;
                    }
                case CanvasBorderArea.Back:
                    {
                        return CanvasBorderCorner.C | CanvasBorderCorner.D | CanvasBorderCorner.G | CanvasBorderCorner.H;
                    }
                case CanvasBorderArea.All:
                    {
                        return CanvasBorderCorner.All;
                    }
                default:
                    {
                        return CanvasBorderCorner.None;
                    }
            }
        }

        /// <summary>
        /// Maps exactly one edge to a corner set using the fixed table below. Combined values other
        /// than All yield None.
        /// </summary>
        private static CanvasBorderCorner CornerFromSingleEdge(CanvasBorderEdge Edge)
        {
            switch (Edge)
            {
                case CanvasBorderEdge.None:
                    {
                        return CanvasBorderCorner.None;
                    }
                case CanvasBorderEdge.FrontGround:
                    {
                        return CanvasBorderCorner.A | CanvasBorderCorner.B;
                    }
                case CanvasBorderEdge.RightGround:
                    {
                        return CanvasBorderCorner.B | CanvasBorderCorner.C;
                    }
                case CanvasBorderEdge.BackGround:
                    {
                        return CanvasBorderCorner.C | CanvasBorderCorner.D;
                    }
                case CanvasBorderEdge.LeftGround:
                    {
                        return CanvasBorderCorner.A | CanvasBorderCorner.D;
                    }
                case CanvasBorderEdge.FrontTop:
                    {
                        return CanvasBorderCorner.E | CanvasBorderCorner.F;
                    }
                case CanvasBorderEdge.RightTop:
                    {
                        return CanvasBorderCorner.F | CanvasBorderCorner.G;
                    }
                case CanvasBorderEdge.BackTop:
                    {
                        return CanvasBorderCorner.G | CanvasBorderCorner.H;
                    }
                case CanvasBorderEdge.LeftTop:
                    {
                        return CanvasBorderCorner.E | CanvasBorderCorner.H;
                    }
                case CanvasBorderEdge.FrontLeft:
                    {
                        return CanvasBorderCorner.A | CanvasBorderCorner.E;
                    }
                case CanvasBorderEdge.FrontRight:
                    {
                        return CanvasBorderCorner.B | CanvasBorderCorner.F;
                    }
                case CanvasBorderEdge.BackRight:
                    {
                        return CanvasBorderCorner.C | CanvasBorderCorner.G;
                    }
                case CanvasBorderEdge.BackLeft:
                    {
                        return CanvasBorderCorner.D | CanvasBorderCorner.H;
                    }
                case CanvasBorderEdge.All:
                    {
                        return CanvasBorderCorner.All;
                    }
                default:
                    {
                        return CanvasBorderCorner.None;
                    }
            }
        }

        /// <summary>
        /// True only when every bit of Flag is set in Area. When Flag is None, the result is always
        /// true.
        /// </summary>
        public static bool IsFlagged(this CanvasBorderArea Area, CanvasBorderArea Flag)
        {
            return (Area & Flag) == Flag;
        }
        public static bool IsFlagged(this CanvasBorderEdge Edge, CanvasBorderEdge Flag)
        {
            return (Edge & Flag) == Flag;
        }
        public static bool IsFlagged(this CanvasBorderCorner Corner, CanvasBorderCorner Flag)
        {
            return (Corner & Flag) == Flag;
        }
    }
}
