/*
 * Adds named, restartable animations to Xamarin.Forms elements: fades, slides along X or Y by the
 * element's own size, a scale-up, a short press pulse, and staggered entrance effects for the
 * children of a layout. Every method fills in SinInOut easing through DetermineEasing when none is
 * given. The single-element methods first abort any running animation with the same name, then
 * build one Animation whose child animations span the whole 0–1 timeline or halves of it, and
 * commit it at a 15 ms frame rate (10 ms for the pulse). The child methods set each child's start
 * state at once and start its animation after a delay that grows with its position.
 */
using System.Threading.Tasks;
using System;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.ExtensionMethods
{
    public static class VisualElementExtensionMethods
    {
        public static void FadeIn(this VisualElement element, uint duration = 600, Easing easing = null, string animationName = "Fade In")
        {
            easing = DetermineEasing(easing);

            // The element is made visible first so the fade can be seen; the child animation
            // starts opacity at 0, not at the current value, so an element partway through a fade
            // jumps to transparent and then fades in.
            element.IsVisible = true;
            // Only an animation with this same name is stopped; animations under other names, such
            // as the default "Fade Out", keep running.
            element.AbortAnimation(animationName);
            var animation = new Animation();
            animation.Add(0, 1, new Animation(currentValue => { element.Opacity = currentValue; }, 0, 1, easing));

            // With the default 600 ms length and a 15 ms rate, the opacity callback runs about 40
            // times.
            animation.Commit(element, animationName, 15, duration, easing);
        }

        public static void FadeOut(this VisualElement element, uint duration = 600, Easing easing = null, string animationName = "Fade Out")
        {
            easing = DetermineEasing(easing);

            element.IsVisible = true;
            element.AbortAnimation(animationName);
            var animation = new Animation();
            animation.Add(0, 1, new Animation(currentValue => { element.Opacity = currentValue; }, 1, 0, easing));

            // The element stays visible while it fades and is hidden only in the finished
            // callback, so it takes layout space until it is fully transparent.
            animation.Commit(element, animationName, 15, duration, easing, (d, b) =>
            {
                element.IsVisible = false;
            });
        }

        public static void SlideUp(this VisualElement element, uint duration = 600, Easing easing = null, string animationName = "Slide Up")
        {
            easing = DetermineEasing(easing);

            element.AbortAnimation(animationName);
            var animation = new Animation();
            // The element rises from one height below its laid-out place back to it; for example,
            // a 200-unit-high element starts at TranslationY 200 and ends at 0. Height is read
            // when the animation is built.
            animation.Add(0, 1, new Animation(currentValue => { element.TranslationY = currentValue; }, element.Height, 0, easing));

            animation.Commit(element, animationName, 15, duration, easing);
        }

        public static void SlideDown(this VisualElement element, uint duration = 600, Easing easing = null, string animationName = "Slide Down")
        {
            easing = DetermineEasing(easing);

            element.AbortAnimation(animationName);
            var animation = new Animation();
            // This is the reverse of SlideUp: the element ends one height below its place and
            // stays there, since nothing here resets TranslationY.
            animation.Add(0, 1, new Animation(currentValue => { element.TranslationY = currentValue; }, 0, element.Height, easing));

            animation.Commit(element, animationName, 15, duration, easing);
        }

        public static void SlideIn(this VisualElement element, uint duration = 600, Easing easing = null, string animationName = "Slide In")
        {
            easing = DetermineEasing(easing);

            element.AbortAnimation(animationName);
            var animation = new Animation();
            // This is the horizontal counterpart: the element moves from one width to the right
            // back to TranslationX 0.
            animation.Add(0, 1, new Animation(currentValue => { element.TranslationX = currentValue; }, element.Width, 0, easing));

            animation.Commit(element, animationName, 15, duration, easing);
        }

        public static void SlideOut(this VisualElement element, uint duration = 600, Easing easing = null, string animationName = "Slide Out")
        {
            easing = DetermineEasing(easing);

            element.AbortAnimation(animationName);
            var animation = new Animation();
            // The element ends one width to the right and keeps that TranslationX afterwards.
            animation.Add(0, 1, new Animation(currentValue => { element.TranslationX = currentValue; }, 0, element.Width, easing));

            animation.Commit(element, animationName, 15, duration, easing);
        }

        public static void ScaleOut(this VisualElement element, uint duration = 600, Easing easing = null, string animationName = "Scale Out")
        {
            easing = DetermineEasing(easing);

            element.AbortAnimation(animationName);
            var animation = new Animation();
            // All three run over the full timeline: scale and opacity rise from 0 to 1 while
            // WidthRequest widens from 50 to the value it had when the call began.
            animation.Add(0, 1, new Animation(t => element.Scale = t, 0, 1, easing));
            animation.Add(0, 1, new Animation(t => element.WidthRequest = t, 50, element.WidthRequest, easing));
            animation.Add(0, 1, new Animation(t => element.Opacity = t, 0, 1, easing));

            animation.Commit(element, "Scale Out", 15, duration, easing);
        }

        public static void ScaleInAndOut(this VisualElement element, uint duration = 80, double endScale = 0.9, Easing easing = null, Action onFinished = null, string animationName = "Scale Button In And Out")
        {
            easing = DetermineEasing(easing);

            element.AbortAnimation(animationName);
            var animation = new Animation();
            // The first half shrinks the element from 1 to endScale and the second half returns it
            // to 1; with the defaults, the scale reaches 0.9 at 40 ms and is back at 1 at 80 ms.
            animation.Add(0, 0.5, new Animation(currentValue => { element.Scale = currentValue; }, 1, endScale, easing));
            animation.Add(0.5, 1, new Animation(currentValue => { element.Scale = currentValue; }, endScale, 1, easing));

            // onFinished may be null and runs once the pulse ends.
            animation.Commit(element, animationName, 10, duration, easing, (doubleValue, boolValue) => { onFinished?.Invoke(); });
        }

        public static void FadeInAndSlideUpChildren(this Layout layout, uint duration = 350, uint delay = 100, Easing easing = null, string animationName = "Fade In and Slide Up")
        {
            easing = DetermineEasing(easing);

            // Only VisualElement children advance the counter, so the n-th such child waits n ×
            // delay; with the defaults, the third child starts after 200 ms.
            var delayCounter = 0;
            foreach (var child in layout.Children)
            {
                if (child is VisualElement element)
                {
                    // The start state is set right away, so every child is hidden and shifted down
                    // before its delayed animation begins.
                    element.Opacity = 0;
                    element.TranslationY = element.Height;

                    // Task.Delay does not block the loop; each continuation builds and commits its
                    // own animation, and unlike the single-element methods nothing is aborted
                    // first.
                    Task.Delay(TimeSpan.FromMilliseconds(delayCounter++ * delay)).ContinueWith(_ =>
                    {
                        var animation = new Animation();
                        animation.Add(0, 1, new Animation(currentValue => { element.Opacity = currentValue; }, 0, 1, easing));
                        // Height is read again when the delayed animation starts, so the start
                        // offset matches the value set above unless layout changed in between.
                        animation.Add(0, 1, new Animation(currentValue => { element.TranslationY = currentValue; }, element.Height, 0, easing));

                        animation.Commit(element, animationName, 15, duration, easing);
                    });
                }
            }
        }

        public static void FadeInAndSlideInChildren(this Layout layout, uint duration = 350, uint delay = 100, Easing easing = null, string animationName = "Fade In and Slide In")
        {
            easing = DetermineEasing(easing);

            var delayCounter = 0;
            foreach (var child in layout.Children)
            {
                if (child is VisualElement element)
                {
                    element.Opacity = 0;
                    // Each child is shifted one width to the right and made transparent before its
                    // turn comes.
                    element.TranslationX = element.Width;

                    Task.Delay(TimeSpan.FromMilliseconds(delayCounter++ * delay)).ContinueWith(_ =>
                    {
                        var animation = new Animation();
                        animation.Add(0, 1, new Animation(currentValue => { element.Opacity = currentValue; }, 0, 1, easing));
                        // Each child returns from its current width offset to TranslationX 0 while
                        // it fades in.
                        animation.Add(0, 1, new Animation(currentValue => { element.TranslationX = currentValue; }, element.Width, 0, easing));

                        animation.Commit(element, animationName, 15, duration, easing);
                    });
                }
            }
        }

        public static void FadeInChildren(this Layout layout, uint duration = 350, uint delay = 100, Easing easing = null, string animationName = "Fade In")
        {
            easing = DetermineEasing(easing);

            var delayCounter = 0;
            foreach (var child in layout.Children)
            {
                if (child is VisualElement element)
                {
                    // Only opacity is reset here; position is left as it is.
                    element.Opacity = 0;

                    Task.Delay(TimeSpan.FromMilliseconds(delayCounter++ * delay)).ContinueWith(_ =>
                    {
                        var animation = new Animation();
                        animation.Add(0, 1, new Animation(currentValue => { element.Opacity = currentValue; }, 0, 1, easing));

                        animation.Commit(element, animationName, 15, duration, easing);
                    });
                }
            }
        }

        private static Easing DetermineEasing(Easing easing)
        {
            // A null easing becomes SinInOut, so callers can pass null to get the default.
            return easing ?? Easing.SinInOut;
        }
    }
}
