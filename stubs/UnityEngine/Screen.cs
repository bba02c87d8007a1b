// Stands in for the Unity engine: Screen (a portrait phone screen of fixed size).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 640; } }
        public static int height { get { return 1136; } }

        /// <summary>The screen size is fixed here; the request is ignored.</summary>
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }
}
