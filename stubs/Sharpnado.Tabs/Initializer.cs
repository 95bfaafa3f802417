// Stand-in for Sharpnado.Tabs: start-up call; the stand-in views need no renderer and log nothing, so there is nothing to set up.
namespace Sharpnado.Tabs
{
    public static class Initializer
    {
        public static void Initialize()
        {
        }
    }
}
