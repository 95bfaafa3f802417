// Stand-in for Sharpnado.Shadows: start-up call; the stand-in draws nothing and logs nothing, so there is nothing to set up.
namespace Sharpnado.Shades
{
    public static class Initializer
    {
        public static void Initialize(bool loggerEnable)
        {
        }
    }
}
