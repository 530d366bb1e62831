/*
 * Base for 3D series. Subclasses supply the data handling through the abstract methods that set
 * bounds and clear, add, insert and remove points with optional line-state pairs. This class keeps
 * the appearance settings. Each setting stores its value and calls an empty virtual hook only when
 * the value actually differs, so subclasses override the hooks to react. MouseClicked lets callers
 * observe clicks routed to the series through RaiseMouseClicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    public abstract class Series3DBase : I3DSeries
    {
        /// <summary>
        /// The abstract data methods are left entirely to the subclass, and this base class calls
        /// none of them.
        /// </summary>
        public abstract void SetMinMax(Point3DF Min, Point3DF Max);

        public abstract void ClearValues(bool NoInvalidation);

        /// <summary>
        /// The line-state argument defaults to null so callers can pass plain points. The range
        /// versions take an array of pairs that also defaults to null.
        /// </summary>
        public abstract void AddValue(Point3DF Point, LinestateIndexPair lst = null);
        public abstract void AddValueRange(Point3DF[] Points, LinestateIndexPair[] lst = null);
        public abstract void InsertValue(Point3DF Point, LinestateIndexPair lst = null);
        public abstract void InsertValueRange(Point3DF[] Points, LinestateIndexPair[] lst = null);

        public abstract void RemoveValues(int Begin, int End);

        /// <summary>
        /// Colours start as the default Color value. Assigning the same colour twice does not run
        /// the hook a second time.
        /// </summary>
        private Color _LineColor;
        public Color LineColor
        {
            get { return _LineColor; }
            set
            {
                if (value != _LineColor)
                {
                    _LineColor = value;
                    OnLineColorChanged();
                }
            }
        }
        protected virtual void OnLineColorChanged() { }



        private Color _MarkColor;
        public Color MarkColor
        {
            get { return _MarkColor; }
            set
            {
                if (value != _MarkColor)
                {
                    _MarkColor = value;
                    OnMarkColorChanged();
                }
            }
        }
        protected virtual void OnMarkColorChanged() { }



        private Color _FillColor;
        public Color FillColor
        {
            get { return _FillColor; }
            set
            {
                if (value != _FillColor)
                {
                    _FillColor = value;
                    OnFillColorChanged();
                }
            }
        }
        protected virtual void OnFillColorChanged() { }



        private Color _StartCapColor;
        public Color StartCapColor
        {
            get { return _StartCapColor; }
            set
            {
                if (value != _StartCapColor)
                {
                    _StartCapColor = value;
                    OnStartCapColorChanged();
                }
            }
        }
        protected virtual void OnStartCapColorChanged() { }



        private Color _EndCapColor;
        public Color EndCapColor
        {
            get { return _EndCapColor; }
            set
            {
                if (value != _EndCapColor)
                {
                    _EndCapColor = value;
                    OnEndCapColorChanged();
                }
            }
        }
        protected virtual void OnEndCapColorChanged() { }





        private bool _AntiAlias;
        public bool AntiAlias
        {
            get { return _AntiAlias; }
            set
            {
                if (value != _AntiAlias)
                {
                    _AntiAlias = value;
                    OnAntiAliasChanged();
                }
            }
        }
        protected virtual void OnAntiAliasChanged() { }



        /// <summary>
        /// Starts false, so a new series stays hidden until something sets Visible to true.
        /// </summary>
        private bool _Visible;
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                if (value != _Visible)
                {
                    _Visible = value;
                    OnVisibleChanged();
                }
            }
        }
        protected virtual void OnVisibleChanged() { }


        private bool _VisibleMinMax;
        public bool VisibleMinMax
        {
            get { return _VisibleMinMax; }
            set
            {
                if (_VisibleMinMax != value)
                {
                    _VisibleMinMax = value;
                    OnVisibleMinMaxChanged();
                }
            }
        }
        protected virtual void OnVisibleMinMaxChanged() { }



        /// <summary>
        /// Modes are plain ints stored without a range check. MarkMode, FillMode and the cap modes
        /// all follow this pattern.
        /// </summary>
        private int _MarkMode;
        public int MarkMode
        {
            get { return _MarkMode; }
            set
            {
                if (value != _MarkMode)
                {
                    _MarkMode = value;
                    OnMarkModeChanged();
                }
            }
        }
        protected virtual void OnMarkModeChanged() { }





        private int _FillMode;
        public int FillMode
        {
            get { return _FillMode; }
            set
            {
                if (value != _FillMode)
                {
                    _FillMode = value;
                    OnFillModeChanged();
                }
            }
        }
        protected virtual void OnFillModeChanged() { }



        /// <summary>
        /// Compared with Point3DF's != operator, so the hook runs only when that operator reports a
        /// difference.
        /// </summary>
        private Point3DF _ZeroPoint;
        public Point3DF ZeroPoint
        {
            get { return _ZeroPoint; }
            set
            {
                if (_ZeroPoint != value)
                {
                    _ZeroPoint = value;
                    OnZeroPointChanged();
                }
            }
        }
        /// <summary>
        /// Unlike the other hooks, this one is protected internal, so code in the same assembly can
        /// also call it directly.
        /// </summary>
        protected virtual internal void OnZeroPointChanged() { }





        private int _StartCapMode;
        public int StartCapMode
        {
            get { return _StartCapMode; }
            set
            {
                if (value != _StartCapMode)
                {
                    _StartCapMode = value;
                    OnStartCapModeChanged();
                }
            }
        }
        protected virtual void OnStartCapModeChanged() { }




        private int _EndCapMode;
        public int EndCapMode
        {
            get { return _EndCapMode; }
            set
            {
                if (value != _EndCapMode)
                {
                    _EndCapMode = value;
                    OnEndCapModeChanged();
                }
            }
        }
        protected virtual void OnEndCapModeChanged() { }




        /// <summary>
        /// Float settings compare exactly: any difference, however small, runs the hook. A NaN
        /// value runs it on every assignment, because NaN never equals itself.
        /// </summary>
        private float _LineWidth;
        public float LineWidth
        {
            get { return _LineWidth; }
            set
            {
                if (value != _LineWidth)
                {
                    _LineWidth = value;
                    OnLineWidthChanged();
                }
            }
        }
        protected virtual void OnLineWidthChanged() { }



        private float _MarkSize;
        public float MarkSize
        {
            get { return _MarkSize; }
            set
            {
                if (value != _MarkSize)
                {
                    _MarkSize = value;
                    OnMarkSizeChanged();
                }
            }
        }
        protected virtual void OnMarkSizeChanged() { }




        private float _StartCapSize;
        public float StartCapSize
        {
            get { return _StartCapSize; }
            set
            {
                if (value != _StartCapSize)
                {
                    _StartCapSize = value;
                    OnStartCapSizeChanged();
                }
            }
        }
        protected virtual void OnStartCapSizeChanged() { }




        private float _EndCapSize;
        public float EndCapSize
        {
            get { return _EndCapSize; }
            set
            {
                if (value != _EndCapSize)
                {
                    _EndCapSize = value;
                    OnEndCapSizeChanged();
                }
            }
        }
        protected virtual void OnEndCapSizeChanged() { }



        /// <summary>
        /// Like the other numeric settings, the bold factors start at 0 until set.
        /// </summary>
        private float _BoldFactor;
        public float BoldFactor
        {
            get { return _BoldFactor; }
            set
            {
                if (value != _BoldFactor)
                {
                    _BoldFactor = value;
                    OnBoldFactorChanged();
                }
            }
        }
        protected virtual void OnBoldFactorChanged() { }



        private float _MediumBoldFactor;
        public float MediumBoldFactor
        {
            get { return _MediumBoldFactor; }
            set
            {
                if (value != _MediumBoldFactor)
                {
                    _MediumBoldFactor = value;
                    OnMediumBoldFactorChanged();
                }
            }
        }
        protected virtual void OnMediumBoldFactorChanged() { }


        /// <summary>
        /// Raised only through RaiseMouseClicked, with the series as the sender.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseClicked;

        /// <summary>
        /// Virtual so subclasses can filter or extend the click before subscribers see it. With no
        /// subscribers, nothing happens.
        /// </summary>
        public virtual void RaiseMouseClicked(MouseEventArgs args)
        {
            if (MouseClicked != null) MouseClicked(this, args);
        }
    }
}
