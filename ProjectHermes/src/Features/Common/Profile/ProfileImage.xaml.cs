/*
 * A Xamarin.Forms view for a profile picture that exposes bindable properties for the image, a tap
 * command, a name, a gender and an avatar font size. Setting ImageSource recomputes
 * IsProfileImageVisible inside the OnPropertyChanged override, so the flag follows whether a
 * non-empty image is set. Changing Gender swaps the BackgroundGradient source for a gradient
 * resource looked up by key.
 */
using System;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using MagicGradients;
using ProjectHermes.Common.Representations.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Common.Profile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfileImage : ContentView
	{
		#region Bindable Properties
		public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(ProfileImage), null, BindingMode.OneWay);

		public static readonly BindableProperty ProfileImageTappedCommandProperty = BindableProperty.Create(nameof(ProfileImageTappedCommand), typeof(System.Windows.Input.ICommand), typeof(ProfileImage), null, BindingMode.OneWay);

		public static readonly BindableProperty IsProfileImageVisibleProperty = BindableProperty.Create(nameof(IsProfileImageVisible), typeof(bool), typeof(ProfileImage), false, BindingMode.OneWay);

		public static readonly BindableProperty NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(ProfileImage), "", BindingMode.OneWay);

		/// <summary>
		/// GenderChanged runs only when the value actually changes, so the default Female does not
		/// call it on its own.
		/// </summary>
		public static readonly BindableProperty GenderProperty = BindableProperty.Create(nameof(Gender), typeof(Gender), typeof(ProfileImage), Gender.Female, BindingMode.OneWay, propertyChanged: GenderChanged);

		public static readonly BindableProperty AvatarFontSizeProperty = BindableProperty.Create(nameof(AvatarFontSize), typeof(double), typeof(ProfileImage), 35d, BindingMode.OneWay);
		#endregion

		#region Properties
		public ImageSource ImageSource
		{
			get { return (ImageSource)GetValue(ImageSourceProperty); }
			set { SetValue(ImageSourceProperty, value); }
		}

		public System.Windows.Input.ICommand ProfileImageTappedCommand
		{
			get { return (System.Windows.Input.ICommand)GetValue(ProfileImageTappedCommandProperty); }
			set { SetValue(ProfileImageTappedCommandProperty, value); }
		}

		public bool IsProfileImageVisible
		{
			get { return (bool)GetValue(IsProfileImageVisibleProperty); }
			set { SetValue(IsProfileImageVisibleProperty, value); }
		}

		public string Name
		{
			get { return (string)GetValue(NameProperty); }
			set { SetValue(NameProperty, value); }
		}

		public Gender Gender
		{
			get { return (Gender)GetValue(GenderProperty); }
			set { SetValue(GenderProperty, value); }
		}

		public double AvatarFontSize
		{
			get { return (double)GetValue(AvatarFontSizeProperty); }
			set { SetValue(AvatarFontSizeProperty, value); }
		}
		#endregion

		#region Overrides

		protected override void OnPropertyChanged(string propertyName = "")
		{
			if (propertyName == nameof(ImageSource))
			{
				// A null source gives null == false, which is false, so both a null and an empty
				// source hide the image.
				bool isImageSourceVisible = ImageSource?.IsEmpty == false;
				IsProfileImageVisible = isImageSourceVisible;
				// This re-enters the override with a name other than ImageSource, so it falls
				// straight through to the base call.
				OnPropertyChanged(nameof(IsProfileImageVisible));
			}

			// The base call raises PropertyChanged for every property, ImageSource included, so
			// bindings still see each change.
			base.OnPropertyChanged(propertyName);
		}
		#endregion

		#region Property Changed

		private static void GenderChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if (bindableObject is ProfileImage profileImage)
			{
				// Each Gender maps to the resource with the matching key, and any other enum value
				// throws. The cast fails if that resource is not a CssGradientSource.
				profileImage.BackgroundGradient.GradientSource = (Gender) newValue switch
				{
					Gender.Male => (CssGradientSource) profileImage.Resources["MaleGradient"],
					Gender.Female => (CssGradientSource) profileImage.Resources["FemaleGradient"],
					_ => throw new ArgumentOutOfRangeException()
				};
			}
		}
		#endregion

		public ProfileImage()
		{
			// This builds the XAML tree, creating BackgroundGradient and the Resources that
			// GenderChanged reads.
			InitializeComponent();
		}
	}
}
