/*
 * A reusable view that shows a start and end date, which the parent binds two-way, and reacts to a
 * tap according to the active profile's premium access. The constructor resolves navigation from
 * the app container and hands an asynchronous profile lookup to TaskMonitor, which records the
 * premium flag. On a tap, premium users get the bound popup command run, and everyone else is sent
 * to the purchase screen as a modal.
 */
using DryIoc;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database;
using ProjectHermes.Features.InAppPurchases;
using ProjectHermes.Resources.Fonts;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Stats.SubEvents.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateSelector : ContentView
    {
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Holds the active profile's premium flag. Until the lookup assigns it, it keeps its
        /// default of false, so an early tap goes to the purchase screen.
        /// </summary>
        private bool _hasPremiumAccess;

        public DateSelector()
        {
            InitializeComponent();

            _navigationService = App.Container.Resolve<INavigationService>();

            // The constructor does not await this lambda, so the view is built before the profile
            // is read.
            TaskMonitor.Create(async () =>
            {
                IProfileRepository profileRepository = App.Container.Resolve<IProfileRepository>();
                Profile profile = await profileRepository.RetrieveActiveProfile();

                _hasPremiumAccess = profile.HasPremiumAccess;
            });
        }
        #region Properties


        /// <summary>
        /// Declared two-way, so a value set on the control is also written back to the bound
        /// source.
        /// </summary>
        public static readonly BindableProperty StartDateProperty = BindableProperty.Create(nameof(StartDate),
                                                                                            typeof(DateTime),
                                                                                            typeof(DateSelector),
                                                                                            null,
                                                                                            BindingMode.TwoWay);
        public DateTime StartDate
        {
            get { return (DateTime)GetValue(StartDateProperty); }
            set { SetValue(StartDateProperty, value); }
        }



        public static readonly BindableProperty EndDateProperty = BindableProperty.Create(nameof(EndDate),
                                                                                          typeof(DateTime),
                                                                                          typeof(DateSelector),
                                                                                          null,
                                                                                          BindingMode.TwoWay);
        public DateTime EndDate
        {
            get { return (DateTime)GetValue(EndDateProperty); }
            set { SetValue(EndDateProperty, value); }
        }



        /// <summary>
        /// Supplied by the parent through binding. The tap handler runs it only for premium users.
        /// </summary>
        public static readonly BindableProperty ShowDateSelectionPopupCommandProperty = BindableProperty.Create(nameof(ShowDateSelectionPopupCommand),
                                                                                                                typeof(ICommand),
                                                                                                                typeof(DateSelector),
                                                                                                                null,
                                                                                                                BindingMode.TwoWay);
        public ICommand ShowDateSelectionPopupCommand
        {
            get { return (ICommand)GetValue(ShowDateSelectionPopupCommandProperty); }
            set { SetValue(ShowDateSelectionPopupCommandProperty, value); }
        }

        #endregion

        /// <summary>
        /// Branches only on the cached flag and does not query the profile again.
        /// </summary>
        private async void DateSelectorTapped(object sender, EventArgs e)
        {
            if (_hasPremiumAccess)
            {
                // If no command is bound, the null-conditional call makes the tap do nothing.
                ShowDateSelectionPopupCommand?.Execute(null);
            }
            else
            {
                // Non-premium users are sent to the purchase screen instead of the date popup.
                await _navigationService.NavigateToModal<PurchaseViewModel>();
            }
        }
    }
}
