/*
 * Base class for lazily loaded tab views. It holds AccentColor, UseActivityIndicator and Animate
 * as bindable properties, and a plain IsLoaded flag. Subclasses implement LoadView to set Content
 * and IsLoaded. Turning UseActivityIndicator on replaces Content with a running spinner tinted
 * with AccentColor. Later AccentColor changes recolour that spinner only while it is still the
 * content. Dispose forwards to Content if it is disposable.
 */
using System;
using Sharpnado.Tabs;
using Xamarin.Forms;

namespace ProjectHermes.Features.Home.Controls
{
    public abstract class AbstractLazyView: ContentView, ILazyView, IDisposable, IAnimatableReveal
    {
        public static readonly BindableProperty AccentColorProperty =
            BindableProperty.Create(
                nameof (AccentColor),
                typeof (Color),
                typeof (ILazyView),
                Color.Accent,
                propertyChanged: AccentColorChanged);

        public static readonly BindableProperty UseActivityIndicatorProperty = BindableProperty.Create(nameof (UseActivityIndicator), typeof (bool), typeof (ILazyView), false, BindingMode.OneWay, propertyChanged: UseActivityIndicatorChanged);

        public static readonly BindableProperty AnimateProperty = BindableProperty.Create(nameof (Animate), typeof (bool), typeof (ILazyView), false);

        /// <summary>
        /// IsLoaded is backed by this plain field rather than a BindableProperty. It raises
        /// PropertyChanged through its setter but cannot be set by a binding.
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        /// Explicit ILazyView implementation that reads and writes the ContentView's own Content.
        /// </summary>
        View ILazyView.Content
        {
            get
            {
                return (View) Content;
            }
            set
            {
                Content = value;
            }
        }

        public Color AccentColor
        {
            get
            {
                return (Color) GetValue(AccentColorProperty);
            }
            set
            {
                if (AccentColor == value)
                {
                    return;
                }

                SetValue(AccentColorProperty, value);
                OnPropertyChanged(nameof (AccentColor));
            }
        }

        public bool UseActivityIndicator
        {
            get
            {
                return (bool) GetValue(UseActivityIndicatorProperty);
            }
            set
            {
                if (UseActivityIndicator == value)
                {
                    return;
                }

                SetValue(UseActivityIndicatorProperty, value);
                OnPropertyChanged(nameof (UseActivityIndicator));
            }
        }

        public bool Animate
        {
            get
            {
                return (bool) GetValue(AnimateProperty);
            }
            set
            {
                if (Animate == value)
                {
                    return;
                }

                SetValue(AnimateProperty, value);
                OnPropertyChanged(nameof (Animate));
            }
        }

        public bool IsLoaded
        {
            get
            {
                return _isLoaded;
            }

            // Only subclasses can set this, normally at the end of LoadView. PropertyChanged fires
            // only on a real change, for example false to true once.
            protected set
            {
                if (_isLoaded == value)
                {
                    return;
                }

                _isLoaded = value;
                OnPropertyChanged(nameof (IsLoaded));
            }
        }

        /// <summary>
        /// Implementers assign the real Content and then set IsLoaded to true. The generic
        /// CustomLazyView does this with a view resolved for its view model.
        /// </summary>
        public abstract void LoadView();

        public void Dispose()
        {
            // Only the current Content is disposed. If a spinner is still showing, nothing is
            // disposed, because ActivityIndicator is not IDisposable.
            if (Content is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }

        private static void AccentColorChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Acts only while the content is an ActivityIndicator. After LoadView swaps in the
            // real view, a colour change affects nothing.
            if (((ILazyView) bindable).Content is ActivityIndicator activityIndicator)
            {
                activityIndicator.Color = (Color) newvalue;
            }
        }

        private static void UseActivityIndicatorChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var tabItem = (ILazyView) bindable;

            // Only true is handled. Setting the property back to false leaves whatever Content is
            // present, including a running spinner.
            if ((bool) newvalue)
            {
                // The spinner takes the accent colour current at creation time. Later changes
                // reach it through AccentColorChanged.
                tabItem.Content = new ActivityIndicator
                {
                    Color = tabItem.AccentColor,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    IsRunning = true
                };
            }
        }
    }
}
