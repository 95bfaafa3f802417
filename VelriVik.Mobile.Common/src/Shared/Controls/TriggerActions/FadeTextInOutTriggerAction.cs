/*
 * Swaps a label's text with a fade: the label fades out over half of Duration, NewText is set when
 * that finishes, then it fades back in.
 */
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Controls.TriggerActions
{
    public class FadeTextInOutTriggerAction : TriggerAction<Xamarin.Forms.Label>
    {
        public string NewText { get; set; } = "";
        private uint duration = 400;
        public uint Duration => duration;

        protected override void Invoke(Xamarin.Forms.Label label)
        {
            if (label.Text == NewText)
            {
                // The text didn't change, don't animate
                return;
            }

            // Both phases use this name, so a new trigger cancels whichever phase is still running
            // before starting over.
            label.AbortAnimation("FadeTextInOutTriggerActionAnimation");

            Animation fadeInAnimation = new Animation();
            fadeInAnimation.Add(0, 1, new Animation((currentValue) => label.Opacity = currentValue, 0, 1));
            
            Animation next = new Animation();
            next.Add(0, 1, new Animation((currentValue) => label.Opacity = currentValue, 1, 0));
            // Duration >> 1 halves it, so the default 400 ms gives 200 ms out and 200 ms in,
            // stepped every 15 ms; the repeat callback returns false, so each phase runs once.
            next.Commit(label, "FadeTextInOutTriggerActionAnimation", 15, Duration >> 1, Easing.Linear, (double d, bool b) =>
            {
                label.Text = NewText;
                fadeInAnimation.Commit(label, "FadeTextInOutTriggerActionAnimation", 15, Duration >> 1, Easing.Linear, null, () => false);
            }, () => false);
        }
    }
}
