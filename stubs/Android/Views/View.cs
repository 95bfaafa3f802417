// Stand-in for Mono.Android: Android.Views (View, ViewGroup, Window and their flags), keeping what the code sets.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Drawable Background { get; set; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        public void Layout(int l, int t, int r, int b)
        {
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            // Android calls OnLayout only when the bounds changed or a layout was requested, and
            // passes whether they changed. This stub calls it on every Layout with true.
            OnLayout(true, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }
    }

    public abstract class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        /// <summary>
        /// Android throws IllegalStateException if the child already has a parent. This stub adds
        /// it again without that check.
        /// </summary>
        public void AddView(View child) => _children.Add(child);

        protected abstract override void OnLayout(bool changed, int l, int t, int r, int b);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }

            public int Height { get; }
        }
    }

    public class Window : Java.Lang.Object
    {
        public Window(Context context)
        {
            DecorView = new View(context);
        }

        public View DecorView { get; }

        public WindowManagerFlags Flags { get; private set; }

        public SoftInput SoftInputMode { get; private set; }

        public Android.Graphics.Color StatusBarColor { get; private set; }

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }

    [Flags]
    public enum SoftInput
    {
        AdjustPan = 0x20,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
        ForceNotFullscreen = 0x800,
        TranslucentStatus = 0x4000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
    }

    [Flags]
    public enum SystemUiFlags
    {
        LightStatusBar = 0x2000,
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }
}
