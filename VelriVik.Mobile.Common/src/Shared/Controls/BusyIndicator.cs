/*
 * A loading view whose animation settings (play state, file, speed, repeat mode) and background
 * colour are bindable properties with defaults. Each CLR property only reads or writes the
 * bindable property store, so bindings and code setters share one value.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Mvvm = VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

namespace VelriVik.Mobile.Common.Shared.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BusyIndicator : ContentView
	{
		/// <summary>
		/// Defaults to false, so nothing plays until a caller sets it.
		/// </summary>
		public static readonly BindableProperty IsPlayingProperty =
			BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(BusyIndicator), false);

		public static readonly BindableProperty LottieAnimationFileProperty =
			BindableProperty.Create(nameof(LottieAnimationFile), typeof(string), typeof(BusyIndicator), "");

		public static readonly BindableProperty SpeedProperty =
			BindableProperty.Create(nameof(Speed), typeof(float), typeof(BusyIndicator), 1f);

		/// <summary>
		/// Defaults to Reverse, and two-way binding lets a change made on the view flow back to its
		/// source.
		/// </summary>
		public static readonly BindableProperty RepeatModeProperty =
			BindableProperty.Create(nameof(RepeatMode), typeof(Lottie.Forms.RepeatMode), typeof(BusyIndicator), Lottie.Forms.RepeatMode.Reverse, BindingMode.TwoWay);

		public static readonly BindableProperty LoadingBackgroundColorProperty =
			BindableProperty.Create(nameof(LoadingBackgroundColor), typeof(Color), typeof(BusyIndicator), Color.Transparent, BindingMode.TwoWay);

		[Mvvm.DoNotNotify]
		public bool IsPlaying
		{
			// The cast assumes the stored value is a bool, which the property's declared type
			// enforces.
			get => (bool)GetValue(IsPlayingProperty);
			set => SetValue(IsPlayingProperty, value);
		}

		[Mvvm.DoNotNotify]
		public string LottieAnimationFile
		{
			get => (string)GetValue(LottieAnimationFileProperty);
			set => SetValue(LottieAnimationFileProperty, value);
		}

		[Mvvm.DoNotNotify]
		public float Speed
		{
			get => (float)GetValue(SpeedProperty);
			set => SetValue(SpeedProperty, value);
		}

		[Mvvm.DoNotNotify]
		public Lottie.Forms.RepeatMode RepeatMode
		{
			get => (Lottie.Forms.RepeatMode)GetValue(RepeatModeProperty);
			set => SetValue(RepeatModeProperty, value);
		}

		[Mvvm.DoNotNotify]
		public Color LoadingBackgroundColor
		{
			get => (Color)GetValue(LoadingBackgroundColorProperty);
			set => SetValue(LoadingBackgroundColorProperty, value);
		}

		public BusyIndicator()
		{
			// Loads the view's compiled XAML content when the control is constructed.
			InitializeComponent();
		}
	}
}
