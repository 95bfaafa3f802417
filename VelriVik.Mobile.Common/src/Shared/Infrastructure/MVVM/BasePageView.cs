/*
 * Base page with a white background and no-op defaults for its navigation callbacks, so callers
 * can invoke them without null checks.
 */
using System;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.MVVM
{
    public abstract class BasePageView : ContentPage, IBasePageView
    {
        protected BasePageView()
        {
            BackgroundColor = Color.White;
            OnNavigatedTo = () => { };
            OnNavigatedBack = () => { };
            OnNavigatedBackTo = (result) => { };
            AndroidBackButtonPressed = () => false;
        }

        public Action OnNavigatedTo { get; set; }
        public Action OnNavigatedBack { get; set; }
        public Action<object> OnNavigatedBackTo { get; set; }
        public Func<bool> AndroidBackButtonPressed { get; set; }

        /// <summary>
        /// Routes the hardware back button to AndroidBackButtonPressed, whose default of false
        /// keeps the platform's own back handling.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return AndroidBackButtonPressed();
        }
    }
}
