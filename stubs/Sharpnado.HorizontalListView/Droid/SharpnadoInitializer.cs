// Stand-in for Sharpnado.Forms.HorizontalListView (Android): start-up call; the stand-in view needs no Android renderer, logger or measuring, so there is nothing to set up.
namespace Sharpnado.HorizontalListView.Droid
{
    public static class SharpnadoInitializer
    {
        public static void Initialize(bool loggerEnable, bool measureEnable)
        {
        }
    }
}
