/*
 * Declares a settable Forms main page, as an application object holds one.
 */
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.MVVM
{
    public interface IHaveMainPage
    {
        Page MainPage { get; set; }
    }
}
