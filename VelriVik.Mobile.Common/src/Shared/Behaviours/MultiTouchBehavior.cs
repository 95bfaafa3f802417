/*
 * Lets the attached view be pinch-zoomed and dragged: attaching adds a pinch and a pan recogniser
 * whose handlers write the view's Scale and TranslationX/TranslationY, and detaching unhooks and
 * removes them. Both flags are bindable, default to true and are read on every gesture update, so
 * turning one off stops that gesture at once while its recogniser stays attached. A pan keeps its
 * starting offset in two fields between updates, so its Started update must arrive before the
 * Running ones for the sums to be right.
 */
using System;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Behaviours
{
    /// <summary>
    /// Pinch to zoom and pan to move the view, each switched on by its flag.
    /// </summary>
    public class MultiTouchBehavior : Behavior<View>
    {
        public static readonly BindableProperty IsScaleEnabledProperty =
            BindableProperty.Create(nameof(IsScaleEnabled), typeof(bool), typeof(MultiTouchBehavior), true);

        public static readonly BindableProperty IsTranslateEnabledProperty =
            BindableProperty.Create(nameof(IsTranslateEnabled), typeof(bool), typeof(MultiTouchBehavior), true);

        /// <summary>
        /// Set on attach and cleared on detach; both handlers dereference it, which is why
        /// detaching unhooks them first.
        /// </summary>
        private View _view;
        private PinchGestureRecognizer _pinchGestureRecognizer;
        private PanGestureRecognizer _panGestureRecognizer;
        /// <summary>
        /// Translation at the start of the current pan; each Running update adds the pan's total
        /// offset to it instead of adding up deltas, e.g. a start of 40 and TotalX 25 give
        /// TranslationX 65.
        /// </summary>
        private double _startX;
        private double _startY;

        public bool IsScaleEnabled
        {
            get => (bool)GetValue(IsScaleEnabledProperty);
            set => SetValue(IsScaleEnabledProperty, value);
        }

        public bool IsTranslateEnabled
        {
            get => (bool)GetValue(IsTranslateEnabledProperty);
            set => SetValue(IsTranslateEnabledProperty, value);
        }

        protected override void OnAttachedTo(View view)
        {
            base.OnAttachedTo(view);

            _view = view;
            _pinchGestureRecognizer = new PinchGestureRecognizer();
            _pinchGestureRecognizer.PinchUpdated += OnPinchUpdated;
            _panGestureRecognizer = new PanGestureRecognizer();
            _panGestureRecognizer.PanUpdated += OnPanUpdated;
            view.GestureRecognizers.Add(_pinchGestureRecognizer);
            view.GestureRecognizers.Add(_panGestureRecognizer);
        }

        protected override void OnDetachingFrom(View view)
        {
            // The events are unhooked before _view is cleared, so no handler can run against a
            // null view.
            _pinchGestureRecognizer.PinchUpdated -= OnPinchUpdated;
            _panGestureRecognizer.PanUpdated -= OnPanUpdated;
            view.GestureRecognizers.Remove(_pinchGestureRecognizer);
            view.GestureRecognizers.Remove(_panGestureRecognizer);
            _view = null;

            base.OnDetachingFrom(view);
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (!IsScaleEnabled)
            {
                return;
            }

            if (e.Status == GestureStatus.Running)
            {
                // Each update carries the change since the last one; the view never shrinks below
                // its own size.
                _view.Scale = Math.Max(1, _view.Scale * e.Scale);
            }
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (!IsTranslateEnabled)
            {
                return;
            }

            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    _startX = _view.TranslationX;
                    _startY = _view.TranslationY;
                    break;
                case GestureStatus.Running:
                    _view.TranslationX = _startX + e.TotalX;
                    _view.TranslationY = _startY + e.TotalY;
                    break;
            }
        }
    }
}
