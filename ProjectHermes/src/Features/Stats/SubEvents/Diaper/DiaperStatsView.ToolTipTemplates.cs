/*
 * Exposes the page's binding context as its view model and builds two tooltip templates from
 * MobileResources strings.
 */
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using ProjectHermes.Resources;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using VelriVik.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Stats.SubEvents.Diaper
{
    public partial class DiaperStatsView : BasePageView
    {
        #region Properties
        /// <summary>
        /// A BindingContext of another type throws InvalidCastException here, while a null one
        /// yields null.
        /// </summary>
        public DiaperStatsViewModel Model => (DiaperStatsViewModel)BindingContext;
        #endregion

        #region Tooltip Templates
        /// <summary>
        /// Expression-bodied, so each read calls CreateToolTipTemplate again rather than reusing
        /// one template; the next property behaves the same way.
        /// </summary>
        private DataTemplate DryTooltipTemplate => CreateToolTipTemplate(MobileResources.StatsDiaperDry);

        private DataTemplate DirtyTooltipTemplate => CreateToolTipTemplate(MobileResources.DiaperDirty);

        #endregion
    }
}
