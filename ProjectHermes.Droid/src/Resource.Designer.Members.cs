// Members of the generated resource designer that the code reads and Resource.Designer.cs doesn't declare: the
// Styleable arrays its static constructor assigns, the themes MainActivity sets and the notification sound.
namespace ProjectHermes.Droid
{
    public partial class Resource
    {
        public partial class Styleable
        {
            /// <summary>
            /// Each name is a separate public, writable static int[] field. Arrays can't be
            /// constants, so unlike the Style and Raw values these hold no literal and stay null
            /// until the static constructor assigns them. Android styleable arrays list attribute
            /// resource ids, and code that reads styled attributes picks values by their position,
            /// so element order matters. Every name here has to match the field the static
            /// constructor assigns, letter case and underscores included, or that assignment won't
            /// compile.
            /// </summary>
            public static int[]
                ActionBar, ActionBarLayout, ActionMenuItemView, ActionMenuView, ActionMode, ActivityChooserView,
                AdsAttrs, AlertDialog, AnimatedStateListDrawableCompat, AnimatedStateListDrawableItem,
                AnimatedStateListDrawableTransition, AppBarLayout, AppBarLayoutStates, AppBarLayout_Layout,
                AppCompatImageView, AppCompatSeekBar, AppCompatTextHelper, AppCompatTextView, AppCompatTheme, Badge,
                BottomAppBar, BottomNavigationView, BottomSheetBehavior_Layout, ButtonBarLayout, CardView, Chip,
                ChipGroup, CollapsingToolbarLayout, CollapsingToolbarLayout_Layout, ColorStateListItem, CompoundButton,
                com_facebook_like_view, com_facebook_login_view, com_facebook_profile_picture_view, CoordinatorLayout,
                CoordinatorLayout_Layout, DrawableStates, DrawerArrowToggle, DrawerLayout,
                ExtendedFloatingActionButton, ExtendedFloatingActionButton_Behavior_Layout, FloatingActionButton,
                FloatingActionButton_Behavior_Layout, FlowLayout, FontFamily, FontFamilyFont, ForegroundLinearLayout,
                Fragment, FragmentContainerView, GradientColor, GradientColorItem, Insets, ItemsViewRendererTheme,
                lbBaseCardView, lbBaseCardView_Layout, lbBaseGridView, lbDatePicker, lbHorizontalGridView,
                lbImageCardView, lbPlaybackControlsActionIcons, lbResizingTextView, lbSearchOrbView, lbSlide,
                lbTimePicker, lbVerticalGridView, LeanbackGuidedStepTheme, LeanbackOnboardingTheme, LeanbackTheme,
                LinearLayoutCompat, LinearLayoutCompat_Layout, ListPopupWindow, LoadingImageView, LottieAnimationView,
                MaterialAlertDialog, MaterialAlertDialogTheme, MaterialAutoCompleteTextView, MaterialButton,
                MaterialButtonToggleGroup, MaterialCalendar, MaterialCalendarItem, MaterialCardView, MaterialCheckBox,
                MaterialRadioButton, MaterialShape, MaterialTextAppearance, MaterialTextView, MediaRouteButton,
                MenuGroup, MenuItem, MenuView, NavigationView, PagingIndicator, PopupWindow,
                PopupWindowBackgroundState, ProgressWheel, RangeSlider, RecycleListView, RecyclerView,
                ScrimInsetsFrameLayout, ScrollingViewBehavior_Layout, ScrollViewRendererTheme, SearchView, SfCheckBox,
                SfPicker, SfSegmentedControl, ShapeableImageView, ShapeAppearance, SignInButton, Slider, Snackbar,
                SnackbarLayout, Spinner, StateListDrawable, StateListDrawableItem, SwipeRefreshLayout, SwitchCompat,
                SwitchMaterial, TabItem, TabLayout, TextAppearance, TextInputEditText, TextInputLayout,
                ThemeEnforcement, Toolbar, Tooltip, View, ViewBackgroundHelper, ViewPager2, ViewStubCompat;
        }

        public partial class Style
        {
            // aapt resource value: 0x7f140000
            public const int TechTargets_FormsApp_DarkTheme_NoActionBar = 2132017152;

            // aapt resource value: 0x7f140001
            public const int TechTargets_FormsApp_LightTheme_NoActionBar = 2132017153;
        }

        public partial class Raw
        {
            // aapt resource value: 0x7f120000
            public const int dingbell = 2131886080;
        }
    }
}
