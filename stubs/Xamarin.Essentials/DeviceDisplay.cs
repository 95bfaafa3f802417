// Stand-in for Xamarin.Essentials: DeviceDisplay, the screen that the Android stand-in's Forms.Init describes.
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        /// <summary>
        /// From Forms' Device.Info (pixel size and scaling), which Forms.Init sets.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(Device.Info.PixelScreenSize.Height, Device.Info.ScalingFactor);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double height, double density)
        {
            Height = height;
            Density = density;
        }

        public double Height { get; }

        public double Density { get; }
    }
}
