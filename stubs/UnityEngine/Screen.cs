// Stand-in for UnityEngine.Screen: a phone screen of 1920 x 1080 pixels, landscape as the game is laid out.
namespace UnityEngine
{
    /// <summary>A display mode: size in pixels and refresh rate.</summary>
    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }
    }

    /// <summary>The screen of the phone.</summary>
    public static class Screen
    {
        public static int width => 1920;

        public static int height => 1080;

        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 30 };
    }
}
