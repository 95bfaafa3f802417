/*
 * Plays a short animation on the attached view when it is tapped, then raises Tapped and runs
 * Command with CommandParameter if it can execute. Attaching copies the view's binding context
 * into the behaviour and follows its changes, so Command and CommandParameter bindings resolve
 * against the view's context; detaching unhooks that handler and removes the tap recogniser. The
 * tap goes through a Forms Command whose async lambda awaits the animation, so the event and the
 * command fire only once the animation has finished. Duration is shared out over the animation's
 * steps, in halves, quarters or four equal rotations.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Behaviours
{
    /// <summary>
    /// Turns a tap on the view into its animation, then the Tapped event and the Command with
    /// CommandParameter.
    /// </summary>
    public class TappedBehavior : Behavior<View>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TappedBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TappedBehavior));

        /// <summary>
        /// The default, Normal, falls through Animate's switch, so the tap then fires the event and
        /// command with no animation.
        /// </summary>
        public static readonly BindableProperty AnimationTypeProperty =
            BindableProperty.Create(nameof(AnimationType), typeof(AnimationType), typeof(TappedBehavior), AnimationType.Normal);

        /// <summary>
        /// Target of each animation's first step: an opacity for Fade and a scale for the scaling
        /// kinds, so 0.9 dips to 90 percent; Tremble ignores it.
        /// </summary>
        public static readonly BindableProperty AnimationEndValueProperty =
            BindableProperty.Create(nameof(AnimationEndValue), typeof(double), typeof(TappedBehavior), 0.9);

        private View _view;
        private TapGestureRecognizer _tapGestureRecognizer;

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public AnimationType AnimationType
        {
            get => (AnimationType)GetValue(AnimationTypeProperty);
            set => SetValue(AnimationTypeProperty, value);
        }

        public double AnimationEndValue
        {
            get => (double)GetValue(AnimationEndValueProperty);
            set => SetValue(AnimationEndValueProperty, value);
        }

        /// <summary>
        /// Length of the whole animation in milliseconds.
        /// </summary>
        public int Duration { get; set; } = 100;

        /// <summary>
        /// Raised with the view as sender, after the animation and before the command runs.
        /// </summary>
        public event EventHandler Tapped;

        protected override void OnAttachedTo(View view)
        {
            base.OnAttachedTo(view);

            _view = view;
            // Behaviours do not inherit the binding context, so bindings without a source follow
            // the view's.
            BindingContext = view.BindingContext;
            view.BindingContextChanged += OnViewBindingContextChanged;

            // The async lambda returns to the recogniser at its first await, so a second tap
            // during an animation starts another OnTapped alongside the first.
            _tapGestureRecognizer = new TapGestureRecognizer { Command = new Command(async () => await OnTapped()) };
            view.GestureRecognizers.Add(_tapGestureRecognizer);
        }

        protected override void OnDetachingFrom(View view)
        {
            view.BindingContextChanged -= OnViewBindingContextChanged;
            view.GestureRecognizers.Remove(_tapGestureRecognizer);
            _view = null;

            base.OnDetachingFrom(view);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _view.BindingContext;
        }

        private async Task OnTapped()
        {
            // A local copy keeps the same view through the awaited animation even if detaching
            // clears _view meanwhile, and a tap after detaching does nothing.
            var view = _view;
            if (view == null)
            {
                return;
            }

            await Animate(view);

            Tapped?.Invoke(view, EventArgs.Empty);

            // CanExecute is asked with the same parameter that Execute gets; a null Command, or a
            // false answer, skips the command but not the event.
            if (Command?.CanExecute(CommandParameter) == true)
            {
                Command.Execute(CommandParameter);
            }
        }

        private async Task Animate(View view)
        {
            // Duration 100 gives 50 ms per half; Duration 0 or 1 gives 0 by integer division, and
            // negative values give less, so the floor of 1 ms applies.
            var half = (uint)Math.Max(Duration / 2, 1);
            var endValue = AnimationEndValue;

            switch (AnimationType)
            {
                case AnimationType.Fade:
                    await view.FadeTo(endValue, half);
                    await view.FadeTo(1, half);
                    break;
                case AnimationType.Scale:
                case AnimationType.ScaleDown:
                case AnimationType.ResizeTo:
                    await view.ScaleTo(endValue, half);
                    await view.ScaleTo(1, half);
                    break;
                // With Duration 100 each of the four steps takes 25 ms, so the whole still lasts
                // about the full Duration.
                case AnimationType.ScaleBackAndForth:
                    // Two shorter beats: down, up, down, up.
                    var quarter = (uint)Math.Max(half / 2, 1);
                    await view.ScaleTo(endValue, quarter);
                    await view.ScaleTo(1, quarter);
                    await view.ScaleTo(endValue, quarter);
                    await view.ScaleTo(1, quarter);
                    break;
                case AnimationType.ShrinkOutThenGrowIn:
                    // CubicOut slows toward the shrunken size and CubicIn starts slowly on the way
                    // back.
                    await view.ScaleTo(endValue, half, Easing.CubicOut);
                    await view.ScaleTo(1, half, Easing.CubicIn);
                    break;
                case AnimationType.OutCustom:
                    await view.ScaleTo(endValue, half, Easing.SinOut);
                    await view.ScaleTo(1, half, Easing.SpringOut);
                    break;
                case AnimationType.Tremble:
                    // A quarter of Duration per rotation, e.g. 25 ms for 100, and the last step
                    // returns to 0 degrees so the view ends upright.
                    var step = (uint)Math.Max(Duration / 4, 1);
                    await view.RotateTo(-5, step);
                    await view.RotateTo(5, step);
                    await view.RotateTo(-5, step);
                    await view.RotateTo(0, step);
                    break;
            }
        }
    }
}
