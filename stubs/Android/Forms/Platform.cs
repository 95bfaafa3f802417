// Stand-in for Xamarin.Forms.Platform.Android: Platform's attached Renderer property, which the platform sets on each element of the shown pages when it makes the element's renderer and clears when it disposes of it, and the Appearing and Disappearing it sends to pages as they are shown and hidden.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Internal, so that the app's Platform still means Xamarin.Essentials.Platform. The renderer
    /// is a placeholder object, or for a carousel one keeping its position and current item in step.
    /// </summary>
    internal static class Platform
    {
        internal static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(object), typeof(Platform), null);

        private static readonly ConditionalWeakTable<NavigationPage, object> _trackedNavigationPages = new ConditionalWeakTable<NavigationPage, object>();
        private static bool _refreshPosted;
        private static List<Page> _shownPages = new List<Page>();

        /// <summary>
        /// A new main page, a pushed or popped modal and a page pushed or popped on a shown
        /// navigation page are shown at once, before the navigation's task ends; an element added
        /// to the app's pages gets its renderer on the next pass of the main thread. An element
        /// removed from them and a popped modal's elements lose theirs.
        /// </summary>
        internal static void Track(Application application)
        {
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Refresh();
                }
            };
            application.DescendantAdded += (sender, e) => PostRefresh();
            application.DescendantRemoved += (sender, e) =>
            {
                Clear(e.Element);
                PostRefresh();
            };
            application.ModalPushed += (sender, e) => Refresh();
            application.ModalPopped += (sender, e) =>
            {
                Clear(e.Modal);
                Refresh();
            };
            PostRefresh();
        }

        private static void PostRefresh()
        {
            if (!_refreshPosted)
            {
                _refreshPosted = true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    _refreshPosted = false;
                    Refresh();
                });
            }
        }

        /// <summary>
        /// The top modal, else the main page, is shown with the current page of each container in
        /// it: pages no longer shown disappear, then the newly shown ones appear.
        /// </summary>
        private static void Refresh()
        {
            var mainPage = Application.Current?.MainPage;
            var shownPages = new List<Page>();
            if (mainPage != null)
            {
                SetRenderers(mainPage);
                foreach (var modal in mainPage.Navigation.ModalStack.ToList())
                {
                    SetRenderers(modal);
                }

                for (var page = mainPage.Navigation.ModalStack.LastOrDefault() ?? mainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                {
                    shownPages.Add(page);
                    if (page is NavigationPage navigationPage && !_trackedNavigationPages.TryGetValue(navigationPage, out _))
                    {
                        _trackedNavigationPages.Add(navigationPage, null);
                        navigationPage.Pushed += (sender, e) => Refresh();
                        navigationPage.Popped += (sender, e) => Refresh();
                        navigationPage.PoppedToRoot += (sender, e) => Refresh();
                    }
                }
            }

            // Set before the pages hear of it, so that a page navigating as it appears is shown in
            // its turn.
            var hiddenPages = _shownPages.Except(shownPages).Reverse().ToList();
            var newPages = shownPages.Except(_shownPages).ToList();
            _shownPages = shownPages;
            foreach (var page in hiddenPages)
            {
                page.SendDisappearing();
            }

            foreach (var page in newPages)
            {
                page.SendAppearing();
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
                element.SetValue(RendererProperty, element is CarouselView carouselView ? new CarouselViewRenderer(carouselView) : new object());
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
            (element.GetValue(RendererProperty) as CarouselViewRenderer)?.Dispose();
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
