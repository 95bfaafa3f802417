using ProjectHermes.Infrastructure.Converters;
using ProjectHermes.Infrastructure.Effects;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.Bottle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageBottleView : BasePageView
    {
        public ManageBottleView(string modalTitle = null)
        {
            // The binding context is set before InitializeComponent so the XAML bindings resolve
            // against this view model as they are created.
            BindingContext = DependencyResolver.Resolve<ManageBottleViewModel>();
            InitializeComponent();
            // The view model gets the page both as a property and through SetCurrentView; both are
            // set before anything else uses the view model.
            ViewModel.CurrentView = this;
            ViewModel.SetCurrentView(this);
            // An empty or null modal title falls back to "Log Bottle".
            ViewModel.Title = (!string.IsNullOrEmpty(modalTitle)) ? modalTitle : "Log Bottle";

            HeaderFrame.SetBinding(
                GradientPageHeader.IsBusyGradientBackgroundProperty,
                new Binding(nameof(ViewModel.IsBusy), source: ViewModel));

            // Pressing Enter on the keyboard closes the keyboard and any open picker; the filter
            // accepts only events of the subscribed interface type.
            MessagingCenter
                .Subscribe<IKeyboardEnterEffectTriggerEvent>(
                    this,
                    KeyboardTriggerAllEventTypes.KeyboardEnter,
                    e =>
                    {
                        UnfocusAllEntries();
                        DismissDateTimePickers();
                        PickerPageOff();
                    },
                    e => e is IKeyboardEnterEffectTriggerEvent);

            // Enter-next is handled the same way as Enter, so focus never moves on to another
            // entry.
            MessagingCenter
                .Subscribe<IKeyboardEnterNextEffectTriggerEvent>(
                    this,
                    KeyboardTriggerAllEventTypes.KeyboardEnterNext,
                    e =>
                    {
                        UnfocusAllEntries();
                        DismissDateTimePickers();
                        PickerPageOff();
                    },
                    e => e is IKeyboardEnterNextEffectTriggerEvent);
        }

        bool IsAnimationFinished => DetailsFrame.AnimationIsRunning == false && HeaderFrame.AnimationIsRunning == false;

        public ManageBottleViewModel ViewModel { get { return (ManageBottleViewModel)BindingContext; } }

        /// <summary>
        /// Returns false to block back navigation. Back is ignored while an animation runs or a
        /// save is busy, and closes an open picker instead of leaving the page.
        /// </summary>
        public override bool OnNavigatedBack()
        {
            if (!IsAnimationFinished || ViewModel.IsBusy || SaveButton.AnimationIsRunning)
                return false;

            if (childPicker.IsVisible ||
                volumeMeasurementPicker.IsVisible ||
                datePicker.IsVisible ||
                timePicker.IsVisible)
            {
                DismissDateTimePickers();
                PickerPageOff();
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
