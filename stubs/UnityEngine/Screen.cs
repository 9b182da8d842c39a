// Stand-in for Unity's UnityEngine.Screen, Resolution, FullScreenMode and Display: the window keeps the size and
// mode that are set (a 1920x1080 display, full-screen window at start); nothing is shown.
namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        Windowed = 3,
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        private static int _width;
        private static int _height;
        private static FullScreenMode _mode;

        static Screen()
        {
            Reset();
            EngineLoop.Resetting += Reset;
        }

        private static void Reset()
        {
            _width = Display.main.systemWidth;
            _height = Display.main.systemHeight;
            _mode = FullScreenMode.FullScreenWindow;
        }

        public static int width => _width;
        public static int height => _height;

        public static Resolution currentResolution =>
            new Resolution { width = _width, height = _height, refreshRate = Display.RefreshRate };

        // The modes the display supports: its own.
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = Display.main.systemWidth, height = Display.main.systemHeight, refreshRate = Display.RefreshRate },
        };

        public static FullScreenMode fullScreenMode
        {
            get => _mode;
            set => _mode = value;
        }

        // Turning full screen on from a window uses the full-screen window mode; off makes a window.
        public static bool fullScreen
        {
            get => _mode != FullScreenMode.Windowed;
            set
            {
                if (!value) _mode = FullScreenMode.Windowed;
                else if (_mode == FullScreenMode.Windowed) _mode = FullScreenMode.FullScreenWindow;
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            _width = width;
            _height = height;
            fullScreen = fullscreen;
        }
    }

    public class Display
    {
        internal const int RefreshRate = 60;

        public static Display main { get; } = new Display();

        // The monitor's native size.
        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }
}
