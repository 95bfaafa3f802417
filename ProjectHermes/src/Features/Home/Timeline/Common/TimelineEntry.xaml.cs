/*
 * Code-behind for a timeline entry view that exposes one bindable command, which a parent page or
 * list can supply through a binding.
 */
using VelriVik.Mobile.Common.Shared.Behaviours;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Home.Timeline.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimelineEntry : ContentView
    {
        /// <summary>
        /// One-way with a null default, so the view has no command until a source binds or sets
        /// one.
        /// </summary>
        public static readonly BindableProperty ViewEventCommandProperty = BindableProperty.Create(nameof(ViewEventCommand), typeof(ICommand), typeof(TimelineEntry), null, BindingMode.OneWay);
        public ICommand ViewEventCommand
        {
            get { return (ICommand)GetValue(ViewEventCommandProperty); }
            set { SetValue(ViewEventCommandProperty, value); }
        }

        public TimelineEntry()
        {
            // Builds the XAML-defined layout for this view.
            InitializeComponent();
        }
    }
}
