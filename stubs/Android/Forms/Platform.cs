// Stand-in for Xamarin.Forms.Platform.Android: Platform's attached Renderer property, which the platform sets on each element of the shown pages when it makes the element's renderer and clears when it disposes of it.
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Internal, so that the app's Platform still means Xamarin.Essentials.Platform. The renderer
    /// is a placeholder object.
    /// </summary>
    internal static class Platform
    {
        internal static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(object), typeof(Platform), null);

        private static bool _refreshPosted;

        /// <summary>
        /// A new main page, a pushed modal and an element added to the app's pages get renderers
        /// on the next pass of the main thread, on the elements then shown; an element removed from
        /// them and a popped modal's elements lose theirs.
        /// </summary>
        internal static void Track(Application application)
        {
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    PostRefresh();
                }
            };
            application.DescendantAdded += (sender, e) => PostRefresh();
            application.DescendantRemoved += (sender, e) =>
            {
                Clear(e.Element);
                PostRefresh();
            };
            application.ModalPushed += (sender, e) => PostRefresh();
            application.ModalPopped += (sender, e) => Clear(e.Modal);
            PostRefresh();
        }

        private static void PostRefresh()
        {
            if (!_refreshPosted)
            {
                _refreshPosted = true;
                Device.BeginInvokeOnMainThread(Refresh);
            }
        }

        private static void Refresh()
        {
            _refreshPosted = false;
            var mainPage = Application.Current?.MainPage;
            if (mainPage != null)
            {
                SetRenderers(mainPage);
                foreach (var modal in mainPage.Navigation.ModalStack.ToList())
                {
                    SetRenderers(modal);
                }
            }
        }

        /// <summary>
        /// Of a navigation page only the top page is shown, with its title view in the toolbar; the
        /// title views of the pages below it lose their renderers.
        /// </summary>
        private static void SetRenderers(Element element)
        {
            if (element is VisualElement && element.GetValue(RendererProperty) == null)
            {
                element.SetValue(RendererProperty, new object());
            }

            var children = ((IElementController)element).LogicalChildren.ToArray();
            if (element is NavigationPage navigationPage)
            {
                foreach (var page in navigationPage.Pages.Where(page => page != navigationPage.CurrentPage))
                {
                    ClearTitleView(page);
                }

                children = new Element[] { navigationPage.CurrentPage, NavigationPage.GetTitleView(navigationPage.CurrentPage) };
            }

            foreach (var child in children.Where(child => child != null))
            {
                SetRenderers(child);
            }
        }

        private static void Clear(Element element)
        {
            element.ClearValue(RendererProperty);
            if (element is Page page)
            {
                ClearTitleView(page);
            }

            foreach (var child in ((IElementController)element).LogicalChildren.ToArray())
            {
                Clear(child);
            }
        }

        private static void ClearTitleView(Page page)
        {
            if (NavigationPage.GetTitleView(page) is View titleView)
            {
                Clear(titleView);
            }
        }
    }
}
