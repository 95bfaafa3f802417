/*
 * On Android, plays a one-time entrance in which the chart frame slides in and the mini stats grid
 * slides up, and saves the bar chart for the selected child. OnSizeAllocated sets the starting
 * offsets while the flag is set, then OnAppearing starts both animations and clears it, so later
 * resizes and appearances leave the layout in place.
 */
using ProjectHermes.Features.Stats.SubEvents.Common.ExtensionMethods;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace ProjectHermes.Features.Stats.SubEvents.Bath
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BathStatsView : BasePageView
    {
        /// <summary>
        /// Once cleared, it never becomes true again here, so the entrance plays at most once per
        /// page instance.
        /// </summary>
        private bool _needsToPlayAnimation = true;

        public BathStatsView()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                // On Android, until the slide-in has played, each size allocation pushes the chart
                // off-screen right and the mini stats below, before layout; the slide-in
                // animations start from these offsets.
                GraphFrame.TranslationX = Page.Width;
                TotalMiniStatsGrid.TranslationY = Page.Height;
            }

            base.OnSizeAllocated(width, height);

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                GraphFrame.SlideIn(600, null, "Slide In");
                TotalMiniStatsGrid.SlideUp(600, null, "Slide Up");
                // Cleared as soon as the animations start rather than when they finish.
                _needsToPlayAnimation = false;
            }

        }

        private async void
            SaveGraph(object sender, System.EventArgs e)
        {

            // Does nothing if the binding context is another type or no child is selected.
            if (BindingContext is BathStatsViewModel vm && vm.SelectedChild != null)
            {
              await TotalEventBarChart.SaveGraph<BathEvent>(vm.SelectedChild.Name);
            }
        }
    }
}
