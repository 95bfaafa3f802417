/*
 * Provides a reusable profile-photo view whose image, photo-selection command and upload flag are
 * set through bindable properties, usually from a parent page's bindings. Whenever the upload flag
 * or the image source changes, the property-change override recomputes whether the profile image
 * area should show and raises a notification for it.
 */
namespace ProjectHermes.Features.Common.Profile
{
    using System.Windows.Input;

    using VelriVik.Mobile.Common.Shared.Controls.FFImageLoading;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileImagePicker : ContentView
    {
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(
                propertyName: nameof(ImageSource),
                returnType: typeof(ImageSource),
                declaringType: typeof(ProfileImagePicker),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty SelectPhotoCommandProperty =
            BindableProperty.Create(
                propertyName: nameof(SelectPhotoCommand),
                returnType: typeof(ICommand),
                declaringType: typeof(ProfileImagePicker),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// IsUploading binds two-way by default, so a value set on the control flows back to the
        /// bound source.
        /// </summary>
        public static readonly BindableProperty IsUploadingProperty =
            BindableProperty.Create(
                propertyName: nameof(IsUploading),
                returnType: typeof(bool),
                declaringType: typeof(ProfileImagePicker),
                defaultBindingMode: BindingMode.TwoWay,
                defaultValue: false);

        public static readonly BindableProperty IsProfileImageVisibleProperty =
            BindableProperty.Create(
                propertyName: nameof(IsProfileImageVisible),
                returnType: typeof(bool),
                declaringType: typeof(ProfileImagePicker),
                defaultBindingMode: BindingMode.OneWay,
                defaultValue: null);

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public ICommand SelectPhotoCommand
        {
            get => (ICommand)GetValue(SelectPhotoCommandProperty);
            set => SetValue(SelectPhotoCommandProperty, value);
        }

        public bool IsUploading
        {
            get => (bool)GetValue(IsUploadingProperty);
            set => SetValue(IsUploadingProperty, value);
        }

        public bool IsProfileImageVisible
        {
            get => (bool)GetValue(IsProfileImageVisibleProperty);
            set => SetValue(IsProfileImageVisibleProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = "")
        {
            // Only these two inputs drive visibility; the nested notification below passes
            // IsProfileImageVisible, which fails this test, so the recomputation does not recurse.
            if (propertyName == "IsUploading" || propertyName == "ImageSource")
            {
                // Visible while uploading, or when a non-empty source is set: with IsUploading
                // false and ImageSource null, the null-conditional yields null, null == false is
                // false, so the image is hidden; an ImageSource whose IsEmpty is false makes it
                // true.
                this.IsProfileImageVisible = this.IsUploading || this.ImageSource?.IsEmpty == false;
                this.OnPropertyChanged(nameof(this.IsProfileImageVisible));
            }

            // The base call runs for every property name, so ordinary change notifications still
            // reach listeners.
            base.OnPropertyChanged(propertyName);
        }

        public ProfileImagePicker()
        {
            // Loads the compiled XAML layout, whose bindings read the properties declared above.
            this.InitializeComponent();
        }
    }
}
