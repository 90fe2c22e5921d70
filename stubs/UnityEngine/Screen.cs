// Stand-in for Unity's API: Screen and Resolution; the size is set by the host (1280 x 720 unless told). Not the engine.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static int w = 1280, h = 720;

        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static Resolution[] resolutions { get; set; } = new Resolution[0];

        internal static void Reset()
        {
            Set(1280, 720);
            resolutions = new[] { new Resolution { width = 800, height = 480, refreshRate = 60 }, new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
        }

        internal static void Set(int width, int height) { w = width; h = height; }

        /// <summary>
        /// Applies the size at once and ignores fullscreen; Unity switches resolution only after
        /// the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Set(width, height); }
    }
}
