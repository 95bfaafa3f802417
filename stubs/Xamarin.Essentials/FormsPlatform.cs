// Stand-in for Xamarin.Essentials: reaches the Forms platform services that the Android stand-in's Forms.Init sets.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Essentials
{
    internal static class FormsPlatform
    {
        /// <summary>
        /// Null until Forms.Init has set Device.PlatformServices (whose getter throws until then).
        /// </summary>
        internal static IPlatformServices Services
        {
            get
            {
                try
                {
                    return Device.PlatformServices;
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }
        }
    }
}
