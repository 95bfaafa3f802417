// Stand-in for Sharpnado.Tabs: a view that builds its content when the ViewSwitcher first shows it.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public interface ILazyView
    {
        View Content { get; set; }

        Color AccentColor { get; }

        bool IsLoaded { get; }

        void LoadView();
    }
}
