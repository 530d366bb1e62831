/*
 * Holds the state shared by 3D cursors: a position on each of three axes and the axis object each
 * coordinate belongs to. Positions are plain stored values and raise no notification. Each axis
 * setter brackets the swap with two virtual hooks that derived cursors can override. The order is
 * fixed: the before hook runs while the field still holds the old axis, then the field changes,
 * then the changed hook runs. This lets an override read the old axis in the first hook and the
 * new one in the second.
 */
using TwinCAT.Scope2.Charting.ChartingBase.Utils;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    public abstract class Cursor3DBase : BaseMarker, I3DCursor
    {
        #region Private variables
        /// <summary>
        /// Cursor coordinates, stored exactly as given; nothing here checks them against the range
        /// of the matching axis.
        /// </summary>
        private float _XPosition;
        private float _YPosition;
        private float _ZPosition;

        /// <summary>
        /// Axis references, null until assigned; only the setters below change them, so every
        /// change passes through the hooks.
        /// </summary>
        private I3DAxis _XAxis;
        private I3DAxis _YAxis;
        private I3DAxis _ZAxis;
        #endregion

        #region Public Properties
        public float XPosition
        {
            get
            {
                 return _XPosition;
            }
            set
            {
                if (_XPosition != value)
                {
                    _XPosition = value;
                }
            }
        }
        public float YPosition
        {
            get
            {
                return _YPosition;
            }
            set
            {
                if (_YPosition != value)
                {
                    _YPosition = value;
                }
            }
        }
        public float ZPosition
        {
            get
            {
                return _ZPosition;
            }
            set
            {
                if (_ZPosition != value)
                {
                    _ZPosition = value;
                }
            }
        }

        public I3DAxis XAxis
        {
            get
            {
                return _XAxis;
            }
            set
            {
                // Interface operands compare by reference, so assigning the same axis object again
                // runs neither hook.
                if (_XAxis != value)
                {
                    // The before hook is skipped when there was no previous axis, as on the first
                    // assignment. Setting null over an existing axis runs both hooks, so
                    // OnXAxisChanged then sees a null XAxis.
                    if (_XAxis != null)
                    {
                        OnBeforeXAxisChanged();
                    }
                    _XAxis = value;
                    OnXAxisChanged();
                }
            }
        }

        /// <summary>
        /// Base signaling method
        /// </summary>
        protected virtual void OnBeforeXAxisChanged()
        {

        }

        /// <summary>
        /// Base signaling method
        /// </summary>
        protected virtual void OnXAxisChanged()
        {

        }

        /// <summary>
        /// Uses the same compare, before-hook, assign, changed-hook sequence as XAxis, with its own
        /// pair of hooks.
        /// </summary>
        public I3DAxis YAxis
        {
            get
            {
                return _YAxis;
            }
            set
            {
                if (_YAxis != value)
                {
                    if (_YAxis != null)
                    {
                        OnBeforeYAxisChanged();
                    }
                    _YAxis = value;
                    OnYAxisChanged();
                }
            }
        }

        /// <summary>
        /// Base signaling method
        /// </summary>
        protected virtual void OnBeforeYAxisChanged()
        {

        }

        /// <summary>
        /// Base signaling method
        /// </summary>
        protected virtual void OnYAxisChanged()
        {

        }

        /// <summary>
        /// Uses the same sequence as XAxis and YAxis, so each axis can be swapped without touching
        /// the other two.
        /// </summary>
        public I3DAxis ZAxis
        {
            get
            {
                return _ZAxis;
            }
            set
            {
                if (_ZAxis != value)
                {
                    if (_ZAxis != null)
                    {
                        OnBeforeZAxisChanged();
                    }
                    _ZAxis = value;
                    OnZAxisChanged();
                }
            }
        }

        /// <summary>
        /// Base signaling method
        /// </summary>
        protected virtual void OnBeforeZAxisChanged()
        {

        }

        /// <summary>
        /// Base signaling method
        /// </summary>
        protected virtual void OnZAxisChanged()
        {

        }
        #endregion
    }
}
