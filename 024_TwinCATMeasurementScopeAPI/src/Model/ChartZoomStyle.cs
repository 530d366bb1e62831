namespace TwinCAT.Measurement.Scope.API.Model
{
    using System.ComponentModel;
    using TwinCAT.Measurement.ProjectBase;

    /// <summary>
    /// How a chart zooms: whether the Y axis zooms with it and whether its axes scale on a zoom.
    /// </summary>
    public class ChartZoomStyle : ScopeMemberBase
    {
        public ChartZoomStyle()
        {
            Name = "Zoom Style";
            Suffix = ".svczs";
        }

        public ChartZoomStyle(ChartZoomStyle org)
            : base(org)
        {
        }

        private bool _yZoom = true;

        /// <summary>
        /// Whether zooming with the mouse zooms the Y axis too.
        /// </summary>
        [ResourceCategory("Behaviour")]
        [ResourceDisplayName("ChartZoomStyle.YZoom")]
        [ResourceDescription("ChartZoomStyle.YZoom")]
        public bool YZoom
        {
            get { return _yZoom; }
            set
            {
                if (_yZoom != value)
                {
                    Change(nameof(YZoom), _yZoom, value, v => { RaisePropertyChanging(nameof(YZoom)); _yZoom = v; RaisePropertyChanged(nameof(YZoom), true); });
                }
            }
        }

        private bool _scaleOnZoom = false;

        /// <summary>
        /// Whether the value axes scale to the data shown after a zoom.
        /// </summary>
        [ResourceCategory("Behaviour")]
        [ResourceDisplayName("ChartZoomStyle.ScaleOnZoom")]
        [ResourceDescription("ChartZoomStyle.ScaleOnZoom")]
        public bool ScaleOnZoom
        {
            get { return _scaleOnZoom; }
            set
            {
                if (_scaleOnZoom != value)
                {
                    Change(nameof(ScaleOnZoom), _scaleOnZoom, value, v => { RaisePropertyChanging(nameof(ScaleOnZoom)); _scaleOnZoom = v; RaisePropertyChanged(nameof(ScaleOnZoom), true); });
                }
            }
        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is ChartZoomStyle source)
            {
                _yZoom = source._yZoom;
                _scaleOnZoom = source._scaleOnZoom;
            }
        }
    }
}
