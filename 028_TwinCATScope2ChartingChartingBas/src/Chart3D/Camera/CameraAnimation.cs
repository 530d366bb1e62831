/*
 * Builds and plays a camera fly-through from a list of base camera positions. Each added point
 * brings a partition count for the segment that starts at that point. ResetAnimation expands the
 * points into a flat frame list, but only after something has marked the path as changed. The
 * expansion uses AnimationHelper, chosen by Mode, and Repeat decides whether the path closes back
 * to the first point. AnimationTick then steps an index through those frames. At the end of the
 * list, Repeat decides whether the index wraps, reverses or stops.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D.Camera
{
    public class CameraAnimation : IDisposable
    {
        /// <summary>
        /// Dirty flag set by adding or clearing points and by real Mode or Repeat changes;
        /// ResetAnimation rebuilds the frames only while it is set.
        /// </summary>
        private bool BasePositionsChanged;
        /// <summary>
        /// Playback direction for Toggling; set when a tick runs past the last frame, cleared by
        /// the next tick that starts at index 0.
        /// </summary>
        private bool Backwards;

        private List<CameraPosition> _BasePositions;
        private List<CameraPosition> _Animation;
        /// <summary>
        /// Parallel to _BasePositions: entry i is the partition count for the segment that starts
        /// at base point i.
        /// </summary>
        private List<uint> _PartitionCounts;
        /// <summary>
        /// Index of the current frame in _Animation; a rebuild keeps it pointing at the current
        /// Position when FindIndex finds a matching frame.
        /// </summary>
        private int _idx;

        private AnimationMode _Mode;
        private RepeatMode _Repeat;

        public CameraAnimation(AnimationMode Mode, RepeatMode Repeat)
        {
            _PartitionCounts = new List<uint>();
            _BasePositions = new List<CameraPosition>();

            this.Mode = Mode;
            this.Repeat = Repeat;

            // Set explicitly because the Mode and Repeat setters only mark a change when the value
            // differs from the field's default.
            BasePositionsChanged = true;
        }

        internal ReadOnlyCollection<CameraPosition> BasePositions
        {
            get { return _BasePositions.AsReadOnly(); }
        }

        public AnimationMode Mode
        {
            get { return _Mode; }
            set
            {
                if (value != _Mode)
                {
                    _Mode = value;
                    BasePositionsChanged = true;
                }
            }
        }

        public RepeatMode Repeat
        {
            get { return _Repeat; }
            set
            {
                if (value != _Repeat)
                {
                    _Repeat = value;
                    BasePositionsChanged = true;
                }
            }
        }

        public bool Running { get; private set; }

        public CameraPosition Position { get; private set; }

        public int BasePositionCount
        {
            get { return _BasePositions.Count; }
        }

        private List<CameraPosition> CalculateAnimation()
        {
            switch (Repeat)
            {
                case RepeatMode.OneTime:
                case RepeatMode.Repeating:
                case RepeatMode.Toggling:
                    return CalculateRepeatingAnimation();
                case RepeatMode.Ring:
                    return CalculateRingAnimation();
                default:
                    return new List<CameraPosition>();
            }
        }

        /// <summary>
        /// For points A,B,C with counts p0,p1,p2 this builds A→B with p0, B→C with p1 and the
        /// closing C→A with p2.
        /// </summary>
        private List<CameraPosition> CalculateRingAnimation()
        {
            // Only an initial capacity; the real length depends on what AnimationHelper returns
            // per segment.
            List<CameraPosition> result = new List<CameraPosition>((int)Sum(_PartitionCounts));

            int i = 0;
            for (; i < _BasePositions.Count - 1; i++)
            {
                result.AddRange(CalculateAnimation(_BasePositions[i], _BasePositions[i + 1], _PartitionCounts[i], Mode));
            }
            // After the loop i is the last index, so this segment wraps from the last point back
            // to the first.
            result.AddRange(CalculateAnimation(_BasePositions[i], _BasePositions[0], _PartitionCounts[i], Mode));

            return result;
        }

        /// <summary>
        /// For A,B,C this builds A→B with p0 and B→C with p1, then appends C itself; the last
        /// point's count is not used.
        /// </summary>
        private List<CameraPosition> CalculateRepeatingAnimation()
        {
            List<CameraPosition> result = new List<CameraPosition>((int)(Sum(_PartitionCounts) - _PartitionCounts[0]) + 1);

            int i = 0;
            for (; i < _BasePositions.Count - 1; i++)
            {
                result.AddRange(CalculateAnimation(_BasePositions[i], _BasePositions[i + 1], _PartitionCounts[i], Mode));
            }

            result.Add(_BasePositions[i]);

            return result;
        }

        private IEnumerable<CameraPosition> CalculateAnimation(CameraPosition StartPosition, CameraPosition EndPosition, uint PartitionCount, AnimationMode Mode)
        {
            switch (Mode)
            {
                case AnimationMode.Realistic:
                    return AnimationHelper.CalcRealisticAnimation(StartPosition, EndPosition, PartitionCount);
                case AnimationMode.Linear:
                    return AnimationHelper.CalcLinearAnimation(StartPosition, EndPosition, PartitionCount);
                case AnimationMode.Radial:
                    return AnimationHelper.CalcRadialAnimation(StartPosition, EndPosition, PartitionCount);
                default:
                    return Enumerable.Empty<CameraPosition>();
            }
        }

        private uint Sum(List<uint> Values)
        {
            uint result = 0;

            foreach (uint value in Values)
            {
                result += value;
            }

            return result;
        }

        #region IDisposable Members

        protected bool disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    _BasePositions = null;
                    _PartitionCounts = null;
                    _Animation = null;
                }
            }
            this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CameraAnimation()
        {
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// Matches a frame only when both vectors compare equal with ==; returns 0 when none match,
        /// so playback restarts at the first frame.
        /// </summary>
        private int FindIndex(CameraPosition Position, List<CameraPosition> Animation)
        {
            for (int i = 0; i < Animation.Count; i++)
            {
                if (Animation[i].OriginCenterVector == Position.OriginCenterVector && Animation[i].CenterEyeVector == Position.CenterEyeVector)
                {
                    return i;
                }
            }

            return 0;
        }

        public void AddAnimationPoint(CameraPosition Position)
        {
            AddAnimationPoint(Position, 0);
        }

        /// <summary>
        /// Stores the result of Clone rather than the caller's instance; the count applies to the
        /// segment leaving this point.
        /// </summary>
        public void AddAnimationPoint(CameraPosition Position, uint PartitionCount)
        {
            _BasePositions.Add(Position.Clone());
            _PartitionCounts.Add(PartitionCount);
            BasePositionsChanged = true;
        }

        /// <summary>
        /// Must run before the first AnimationTick, because only this method builds _Animation. It
        /// throws while fewer than two points exist; when nothing changed it returns Position
        /// unchanged.
        /// </summary>
        public CameraPosition ResetAnimation()
        {
            if (BasePositionsChanged)
            {
                if (_BasePositions.Count < 2)
                {
                    throw new InvalidOperationException("At least 2 Position must be set");
                }

                _Animation = CalculateAnimation();
                if (Position != null)
                {
                    _idx = FindIndex(Position, _Animation);
                }
                Position = _Animation[_idx];
            }
            BasePositionsChanged = false;
            return Position;
        }

        /// <summary>
        /// Advances one frame. For example, with Toggling and 5 frames, a tick from index 4 goes to
        /// 5, is clamped back to 4 and turns Backwards on, so later ticks walk 3, 2, 1, 0.
        /// </summary>
        public CameraPosition AnimationTick()
        {
            if (_idx == 0)
            {
                Backwards = false;
            }

            if (Backwards)
            {
                _idx--;
            }
            else
            {
                _idx++;
            }

            if (_idx >= _Animation.Count)
            {
                switch (Repeat)
                {
                    case RepeatMode.Repeating:
                    case RepeatMode.Ring:
                        _idx = 0;
                        break;
                    case RepeatMode.Toggling:
                        Backwards = true;
                        _idx = _Animation.Count - 1;
                        break;
                    case RepeatMode.OneTime:
                    default:
                        // OneTime holds the last frame on every further tick.
                        _idx = _Animation.Count - 1;
                        break;
                }

            }

            Position = _Animation[_idx];

            return Position;
        }

        /// <summary>
        /// The frame list and _idx stay as they are, but the next ResetAnimation throws until two
        /// points are added again.
        /// </summary>
        public void Clear()
        {
            _BasePositions.Clear();
            _PartitionCounts.Clear();
            BasePositionsChanged = true;
        }
    }

}
