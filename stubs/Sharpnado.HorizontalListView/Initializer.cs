// Stand-in for Sharpnado.Forms.HorizontalListView: start-up call; the stand-in view needs no renderer and logs nothing, so there is nothing to set up.
namespace Sharpnado.HorizontalListView
{
    public static class Initializer
    {
        public static void Initialize()
        {
        }
    }
}
