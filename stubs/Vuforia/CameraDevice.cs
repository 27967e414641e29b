// Stand-in for Vuforia's camera device: there is no camera, so it keeps the state that the calls
// set, with the device's order: init, then start; focus and torch only while started.
namespace Vuforia
{
    public class CameraDevice
    {
        public enum CameraDirection
        {
            CAMERA_DEFAULT,
            CAMERA_BACK,
            CAMERA_FRONT,
        }

        public enum FocusMode
        {
            FOCUS_MODE_NORMAL,
            FOCUS_MODE_TRIGGERAUTO,
            FOCUS_MODE_CONTINUOUSAUTO,
        }

        private static readonly CameraDevice mInstance = new CameraDevice();
        private bool mInitialized;

        public static CameraDevice Instance
        {
            get { return mInstance; }
        }

        public bool IsStarted { get; private set; }
        public bool TorchOn { get; private set; }
        public FocusMode CurrentFocusMode { get; private set; }
        public CameraDirection Direction { get; private set; }

        public bool Init(CameraDirection direction)
        {
            if (mInitialized)
            {
                return false;
            }
            mInitialized = true;
            Direction = direction;
            CurrentFocusMode = FocusMode.FOCUS_MODE_NORMAL;
            return true;
        }

        public bool Deinit()
        {
            if (IsStarted || !mInitialized)
            {
                return false;
            }
            mInitialized = false;
            return true;
        }

        /// <summary>
        /// Only sets a flag; Vuforia's Start begins capturing camera frames, and none are captured
        /// here.
        /// </summary>
        public bool Start()
        {
            if (!mInitialized || IsStarted)
            {
                return false;
            }
            IsStarted = true;
            return true;
        }

        public bool Stop()
        {
            if (!IsStarted)
            {
                return false;
            }
            IsStarted = false;
            TorchOn = false;
            return true;
        }

        public bool SetFocusMode(FocusMode mode)
        {
            if (!IsStarted)
            {
                return false;
            }
            CurrentFocusMode = mode;
            return true;
        }

        public bool SetFlashTorchMode(bool on)
        {
            if (!IsStarted)
            {
                return false;
            }
            TorchOn = on;
            return true;
        }
    }
}
