// Stand-in for the TwinCAT.Core framework library: the progress indicator base class.
namespace TwinCAT.Core
{
    using System;

    /// <summary>
    /// Keeps the progress of one operation. A sub-progress maps its own 0..100 percent onto a
    /// range of its parent, so setting it moves the parent too; its status becomes the parent's.
    /// </summary>
    public class ProgressIndicator : IProgressIndicator, IProgressEventProvider
    {
        private readonly ProgressIndicator _parent;
        private readonly double _startPercentage;
        private readonly double _endPercentage;
        private double _startValue;
        private double _endValue = 100.0;
        private double _percentage;
        /// <summary>End of the last sub-range handed out, in percent.</summary>
        private double _allocated;
        private string _status = string.Empty;
        private bool _isUsed;

        public ProgressIndicator()
            : this(null, 0.0, 100.0)
        {
        }

        protected ProgressIndicator(ProgressIndicator parent, double startPercentage, double endPercentage)
        {
            _parent = parent;
            _startPercentage = startPercentage;
            _endPercentage = endPercentage;
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        /// <summary>Sets the value range and starts again at 0 percent with no sub-range handed out.</summary>
        public virtual void Init(double startValue, double stopValue)
        {
            _startValue = startValue;
            _endValue = stopValue;
            _allocated = 0.0;
            ProgressPercentage = 0.0;
        }

        public void Reset()
        {
            _allocated = 0.0;
            ProgressPercentage = 0.0;
            Status = string.Empty;
        }

        public virtual string Status
        {
            get { return _status; }
            set
            {
                if (_status == value)
                    return;
                _status = value;
                if (StatusChanged != null)
                    StatusChanged(this, new StatusChangedEventArgs(value));
                if (_parent != null)
                    _parent.Status = value;
            }
        }

        public double ProgressPercentage
        {
            get { return _percentage; }
            set
            {
                if (_percentage == value)
                    return;
                _percentage = value;
                OnScaledProgressChanged(value);
                if (ProgressChanged != null)
                    ProgressChanged(this, new ProgressChangedEventArgs(value));
                if (_parent != null)
                    _parent.ProgressPercentage = _startPercentage + value * (_endPercentage - _startPercentage) / 100.0;
            }
        }

        /// <summary>The progress in the units of the range given to Init.</summary>
        public double ScaledProgress
        {
            get { return _startValue + _percentage * (_endValue - _startValue) / 100.0; }
            set { ProgressPercentage = _endValue == _startValue ? 100.0 : (value - _startValue) * 100.0 / (_endValue - _startValue); }
        }

        public double StartValue
        {
            get { return _startValue; }
        }

        public double EndValue
        {
            get { return _endValue; }
        }

        public double StartPercentage
        {
            get { return _startPercentage; }
        }

        public double EndPercentage
        {
            get { return _endPercentage; }
        }

        /// <summary>Called with the new percentage each time it changes.</summary>
        protected virtual void OnScaledProgressChanged(double newValue)
        {
        }

        public IProgressProvider GetSubProgress(double startPercentage, double endPercentage)
        {
            _allocated = Math.Max(_allocated, endPercentage);
            return new ProgressIndicator(this, startPercentage, endPercentage);
        }

        /// <summary>The next <paramref name="percentage"/> percent after the progress so far and the ranges already handed out.</summary>
        public IProgressProvider GetSubProgress(double percentage)
        {
            double start = Math.Max(_percentage, _allocated);
            return GetSubProgress(start, Math.Min(100.0, start + percentage));
        }

        public double AvailableSubProgressPercentage
        {
            get { return 100.0 - Math.Max(_percentage, _allocated); }
        }

        public IProgressProvider GetAvailableSubProgress()
        {
            return GetSubProgress(AvailableSubProgressPercentage);
        }

        public virtual void Show(bool immediately)
        {
            _isUsed = true;
        }

        public virtual void Hide(bool immediately)
        {
            _isUsed = false;
        }

        public virtual bool IsUsed
        {
            get { return _isUsed; }
        }

        public void ProgressFinalize()
        {
            ProgressPercentage = 100.0;
        }

        public void SetProgress(double percentage, string status)
        {
            ProgressPercentage = percentage;
            Status = status;
        }

        public void SetProgressScaled(double scaled, string status)
        {
            ScaledProgress = scaled;
            Status = status;
        }
    }

    /// <summary>An indicator without a display: it keeps what it is given and shows nothing.</summary>
    public class NullProgress : ProgressIndicator
    {
    }
}
