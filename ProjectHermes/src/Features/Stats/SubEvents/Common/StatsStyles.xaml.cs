/*
 * Xamarin.Forms resource dictionary whose entries are loaded from its paired XAML by
 * InitializeComponent.
 */
namespace ProjectHermes.Features.Stats.SubEvents.Common {
    public partial class StatsStyles:global::Xamarin.Forms.ResourceDictionary {
        
        public StatsStyles() {
            InitializeComponent();
        }
    }
}
