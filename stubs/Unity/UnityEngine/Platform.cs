// Stand-in for UnityEngine's Application, Screen, SystemInfo and Input (Unity engine).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static int targetFrameRate { get; set; } = -1;
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static FullScreenMode fullScreenMode { get; private set; } = FullScreenMode.Windowed;

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }
    }

    public static class SystemInfo
    {
        private static readonly string id = Guid.NewGuid().ToString("N");

        // One per process, so two clients on one machine are two devices.
        public static string deviceUniqueIdentifier
        {
            get { return id; }
        }
    }

    public static class Input
    {
        // The pointer position in screen pixels; the host sets it when it types in pointer input.
        public static Vector3 mousePosition { get; set; }

        public static bool multiTouchEnabled { get; set; } = true;
    }
}
