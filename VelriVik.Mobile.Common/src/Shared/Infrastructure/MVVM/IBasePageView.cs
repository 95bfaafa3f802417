/*
 * Declares the navigation callbacks a page exposes; OnNavigatedBackTo takes an object, and
 * AndroidBackButtonPressed returns a bool.
 */
using System;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.MVVM
{
    public interface IBasePageView
    {
        Action OnNavigatedTo { get; set; }
        Action OnNavigatedBack { get; set; }
        Action<object> OnNavigatedBackTo { get; set; }
        Func<bool> AndroidBackButtonPressed { get; set; }
    }
}
