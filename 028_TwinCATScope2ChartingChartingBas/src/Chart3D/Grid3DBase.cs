/*
 * Keeps the settings of a 3D grid and its sub-grid: colour, mode, visibility and division count
 * for each, plus a flag for a logarithmic sub-grid. Each setter stores the value and calls a
 * matching empty virtual hook only when the value differs from the stored one. A subclass
 * overrides the hooks to apply changes, and assigning the same value again does nothing. No value
 * is validated here.
 */
using System.Drawing;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    public abstract class Grid3DBase : I3DGrid
    {
        /// <summary>
        /// Starts as the default Color value until a caller or a subclass sets it.
        /// </summary>
        private Color _GridColor;
        public Color GridColor
        {
            get { return _GridColor; }
            set
            {
                if (value != _GridColor)
                {
                    _GridColor = value;
                    OnGridColorChanged();
                }
            }
        }
        /// <summary>
        /// Empty here. An override runs after the new value is stored, so it can read GridColor
        /// directly.
        /// </summary>
        protected virtual void OnGridColorChanged() { }

        /// <summary>
        /// Any int is accepted. What each mode means is left to the subclass.
        /// </summary>
        private int _GridMode;
        public int GridMode
        {
            get { return _GridMode; }
            set
            {
                if (value != _GridMode)
                {
                    _GridMode = value;
                    OnGridModeChanged();
                }
            }
        }
        protected virtual void OnGridModeChanged() { }



        /// <summary>
        /// Starts false, as does ShowSubGrid, so a new grid shows nothing until enabled.
        /// </summary>
        private bool _ShowGrid;
        public bool ShowGrid
        {
            get { return _ShowGrid; }
            set
            {
                if (value != _ShowGrid)
                {
                    _ShowGrid = value;
                    OnShowGridChanged();
                }
            }
        }
        protected virtual void OnShowGridChanged() { }



        /// <summary>
        /// Zero, negative and any other division counts are stored without a check.
        /// </summary>
        private int _GridDivisions;
        public int GridDivisions
        {
            get { return _GridDivisions; }
            set
            {
                if (value != _GridDivisions)
                {
                    _GridDivisions = value;
                    OnGridDivisionsChanged();
                }
            }
        }
        protected virtual void OnGridDivisionsChanged() { }

        /// <summary>
        /// The sub-grid settings are stored independently of the main grid's settings and trigger
        /// only their own hooks.
        /// </summary>
        private Color _SubGridColor;
        public Color SubGridColor
        {
            get { return _SubGridColor; }
            set
            {
                if (value != _SubGridColor)
                {
                    _SubGridColor = value;
                    OnSubGridColorChanged();
                }
            }
        }
        protected virtual void OnSubGridColorChanged() { }

        private int _SubGridMode;
        public int SubGridMode
        {
            get { return _SubGridMode; }
            set
            {
                if (value != _SubGridMode)
                {
                    _SubGridMode = value;
                    OnSubGridModeChanged();
                }
            }
        }
        protected virtual void OnSubGridModeChanged() { }



        private bool _ShowSubGrid;
        public bool ShowSubGrid
        {
            get { return _ShowSubGrid; }
            set
            {
                if (value != _ShowSubGrid)
                {
                    _ShowSubGrid = value;
                    OnShowSubGridChanged();
                }
            }
        }
        protected virtual void OnShowSubGridChanged() { }



        private int _SubGridDivisions;
        public int SubGridDivisions
        {
            get { return _SubGridDivisions; }
            set
            {
                if (value != _SubGridDivisions)
                {
                    _SubGridDivisions = value;
                    OnSubGridDivisionsChanged();
                }
            }
        }
        protected virtual void OnSubGridDivisionsChanged() { }


        /// <summary>
        /// Starts false. Changing it calls only OnLogarithmicSubGridChanged and leaves the
        /// divisions untouched.
        /// </summary>
        private bool _LogarithmicSubGrid;
        public bool LogarithmicSubGrid
        {
            get { return _LogarithmicSubGrid; }
            set
            {
                if (value != _LogarithmicSubGrid)
                {
                    _LogarithmicSubGrid = value;
                    OnLogarithmicSubGridChanged();
                }
            }
        }
        protected virtual void OnLogarithmicSubGridChanged() { }
    }
}
