/*
 * Event data for adding a marker, carrying either an existing Marker or an x/y position; each
 * constructor fills only one of these, so the other stays null or 0.0, and a handler may change
 * any property afterwards.
 */
using System;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public class AddMarkerEventArgs : EventArgs
    {
        public AddMarkerEventArgs() { }

        public AddMarkerEventArgs(Marker marker) {
            this.Marker = marker;
        }

        public AddMarkerEventArgs(double xPosition, double yPosition)
        {
            this.XPosition = xPosition;
            this.YPosition = yPosition;
        }

        private Marker _marker;
        public Marker Marker
        {
            get { return _marker; }
            set { _marker = value; }
        }

        private double _xPosition;
        public double XPosition
        {
            get { return _xPosition; }
            set { _xPosition = value; }
        }

        private double _yPosition;
        public double YPosition
        {
            get { return _yPosition; }
            set { _yPosition = value; }
        }
    }
}
