using System.Linq;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.ExtensionMethods
{
    public static class PageExtensionMethods
    {
        public static bool IsModal(this Page page)
        {
            // Compares by reference against every page currently on the page's modal navigation
            // stack.
            return page.Navigation.ModalStack.Any(t => page == t);
        }
    }
}
