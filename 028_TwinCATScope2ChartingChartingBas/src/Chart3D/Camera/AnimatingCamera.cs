namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D.Camera
{
    /// <summary>
    /// Represents an Animateable Camera
    /// </summary>
    public class AnimatingCamera : MovingPerspectiveCamera
    {
        /// <summary>
        /// calls the base constructor
        /// </summary>
        /// <param name="BaseCamera">the base camera</param>
        public AnimatingCamera(IAnimatingCamera BaseCamera) : base(BaseCamera)
        {
            this.BaseCamera = BaseCamera;
            // The animation runs in realistic mode and toggles direction on repeat.
            Animation = new CameraAnimation(AnimationMode.Realistic, RepeatMode.Toggling);
        }

        /// <summary>
        /// the amount of Animation Points in the <see cref="CameraAnimation"/>
        /// </summary>
        public int AnimationPointCount
        {
            get
            {
                return Animation.BasePositionCount;
            }
        }

        /// <summary>
        /// removes all Animationpoints from the <see cref="CameraAnimation"/>
        /// </summary>
        public void ClearAnimation()
        {
            Animation.Clear();
            AnimationStarted = false;
        }

        /// <summary>
        /// add the Current Camera Position to the AnimationList
        /// </summary>
        public void AddCurrentPositionToAnimation()
        {
            // Adding a point marks the animation unstarted so the next tick restarts it from the
            // beginning with the new path.
            Animation.AddAnimationPoint(GetPosition());
            AnimationStarted = false;
        }

        /// <summary>
        /// calculates the next point of the animation and resets the <see cref="CameraAnimation"/> if needed
        /// </summary>
        public void AnimationTick()
        {
            // The first tick only jumps to the start position, and only once at least two points
            // exist to move between.
            if (!AnimationStarted)
            {
                if (Animation.BasePositionCount > 1)
                {
                    SetPosition(Animation.ResetAnimation());
                    AnimationStarted = true;
                }
            }
            else
            {
                SetPosition(Animation.AnimationTick());
                // Any animated step means the camera has left its reset position.
                IsResetPosition = false;
            }
        }

        /// <summary>
        /// sets the <see cref="BaseCamera"/><see cref="IAnimatingCamera.IsAnimating"/> to true
        /// </summary>
        public void StartAnimation()
        {
            BaseCamera.IsAnimating = true;
        }

        /// <summary>
        /// sets the <see cref="BaseCamera"/><see cref="IAnimatingCamera.IsAnimating"/> to false
        /// </summary>
        public void StopAnimation()
        {
            BaseCamera.IsAnimating = false;
        }

        /// <summary>
        /// disposes unused Resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Stops a second Dispose from disposing Animation again.
            if (disposed)
                return;

            // Managed members are released only on explicit Dispose; the finalizer skips them
            // because they may already be finalized.
            if (disposing)
            {
                BaseCamera = null;
                Animation.Dispose();
                Animation = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// discructor
        /// </summary>
        ~AnimatingCamera()
        {
            Dispose(false);
        }

        /// <summary>
        /// the animation of this camera
        /// </summary>
        private CameraAnimation Animation;

        /// <summary>
        /// gibs weder ob die animation schon gestartet wurde
        /// </summary>
        private bool AnimationStarted;

        /// <summary>
        /// the camera this camera is relativ to
        /// </summary>
        private IAnimatingCamera BaseCamera;
    }
}
