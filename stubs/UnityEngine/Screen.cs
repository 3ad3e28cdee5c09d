// Stand-in for the Unity engine: the screen; its state is set by the host or the code.
namespace UnityEngine
{
    public static class Screen
    {
        static Screen() => EngineLoop.OnReset += () =>
        {
            width = 1920;
            height = 1080;
            fullScreen = false;
        };

        /// <summary>Host: the screen size in pixels.</summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; }
    }
}
