// Stand-in for Mono.Android: Android.Widget (TextView, EditText, LinearLayout.LayoutParams).
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public float ShadowRadius { get; private set; }

        public float ShadowDx { get; private set; }

        public float ShadowDy { get; private set; }

        public Color ShadowColor { get; private set; }

        public void SetShadowLayer(float radius, float dx, float dy, Color color)
        {
            ShadowRadius = radius;
            ShadowDx = dx;
            ShadowDy = dy;
            ShadowColor = color;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public abstract class LinearLayout : ViewGroup
    {
        /// <summary>
        /// Unlike Android's, this LinearLayout can't be created, and only its LayoutParams is
        /// usable.
        /// </summary>
        private LinearLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }
}
