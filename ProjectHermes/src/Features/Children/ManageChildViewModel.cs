/*
 * Backs the page for adding or editing a child. It holds the form fields as bindable properties
 * and fills them from an existing child passed to Initialize. It sends creates, updates and
 * deletes to IChildManager and then navigates. Initialize is expected to run first: it decides
 * whether the page edits an existing child, and it is the only place validation rules are
 * attached. A read signature for the profile blob container is fetched in the background at
 * construction and again on each photo pick, and setting it re-raises ImageUrl. IsBusy gates the
 * save command.
 */
using Acr.UserDialogs;
using ProjectHermes.Common.Messages.Enums;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Features.Children.Managers;
using ProjectHermes.Features.Onboarding;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Media;
using Serilog;
using VelriVik.Common.Providers;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Helpers;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.Validation;
using VelriVik.Mobile.Common.Shared.Infrastructure.Validation.Rules;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;

namespace ProjectHermes.Features.Children
{
    public class ManageChildViewModel : BasePageViewModel
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IBlobSignatureApiService _blobSignatureApiService;
        private readonly IPhotoUploadService _photoUploadService;
        private readonly IThemeHelper _themeHelper;
        private readonly IChildManager _childManager;

        /// <summary>
        /// Set when Initialize receives a child, or after a save during onboarding. While it is
        /// non-null, SaveChildCommand updates this child instead of creating a new one.
        /// </summary>
        private Child _existingChild;

        private ValidatableObject<string> _name = new ValidatableObject<string>();
        public ValidatableObject<string> Name
        {
            get => _name;
            set
            {
                if (Equals(_name, value))
                    return;

                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        private string _imageUrl = string.Empty;
        public string ImageUrl
        {
            get => _imageUrl;
            set
            {
                if (string.Equals(_imageUrl, value))
                    return;

                _imageUrl = value;
                RaisePropertyChanged(nameof(ImageUrl));
            }
        }

        /// <summary>
        /// Starts at the current date and time, so a new form shows today.
        /// </summary>
        private ValidatableObject<DateTime> _dateOfBirth = new ValidatableObject<DateTime> { Value = DateTime.Now };
        public ValidatableObject<DateTime> DateOfBirth
        {
            get => _dateOfBirth;
            set
            {
                if (Equals(_dateOfBirth, value))
                    return;

                _dateOfBirth = value;
                RaisePropertyChanged(nameof(DateOfBirth));
            }
        }

        private bool _isPremature;
        public bool IsPremature
        {
            get => _isPremature;
            set
            {
                if (_isPremature == value)
                    return;

                _isPremature = value;
                RaisePropertyChanged(nameof(IsPremature));
            }
        }

        /// <summary>
        /// A new child is Female until the user picks a gender.
        /// </summary>
        private Gender _gender = Gender.Female;
        public Gender Gender
        {
            get => _gender;
            set
            {
                if (_gender == value)
                    return;

                _gender = value;
                // Both image sources are computed from Gender, so they are re-raised with it.
                // SelectGenderCommand sets this property.
                RaisePropertyChanged(nameof(BoyImageSource));
                RaisePropertyChanged(nameof(GirlImageSource));
                RaisePropertyChanged(nameof(Gender));
            }
        }

        public string BoyImageSource => "resource://ProjectHermes.Resources.SVG." + (Gender == Gender.Male
            ? "Image.BoyColoured.svg"
            : $"Image.BoyDisabled.{_themeHelper.PreferredTheme}.svg");
        public string GirlImageSource => "resource://ProjectHermes.Resources.SVG." + (Gender == Gender.Female
            ? "Image.GirlColoured.svg"
            : $"Image.GirlDisabled.{_themeHelper.PreferredTheme}.svg");

        private bool _isUploading;
        public bool IsUploading
        {
            get => _isUploading;
            set
            {
                if (_isUploading == value)
                    return;

                _isUploading = value;
                RaisePropertyChanged(nameof(IsUploading));
            }
        }

        private bool _isOnboarding;
        public bool IsOnboarding
        {
            get => _isOnboarding;
            set
            {
                if (_isOnboarding == value)
                    return;

                _isOnboarding = value;
                RaisePropertyChanged(nameof(IsOnboarding));
            }
        }

        private bool _isEditing;
        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                if (_isEditing == value)
                    return;

                _isEditing = value;
                RaisePropertyChanged(nameof(IsEditing));
            }
        }

        private string _sASToken = string.Empty;
        public string SASToken
        {
            get => _sASToken;
            set
            {
                if (string.Equals(_sASToken, value))
                    return;

                _sASToken = value;
                // ImageUrl is raised even though its value is unchanged, so anything bound to the
                // image reads it again once a new signature arrives.
                RaisePropertyChanged(nameof(ImageUrl));
                RaisePropertyChanged(nameof(SASToken));
            }
        }

        /// <summary>
        /// The title and the button text both start as AddChild. Initialize changes them only when
        /// it receives its tuple.
        /// </summary>
        private string _pageTitle = MobileResources.AddChild;
        public string PageTitle
        {
            get => _pageTitle;
            set
            {
                if (string.Equals(_pageTitle, value))
                    return;

                _pageTitle = value;
                RaisePropertyChanged(nameof(PageTitle));
            }
        }

        private string _saveButtonText = MobileResources.AddChild;
        public string SaveButtonText
        {
            get => _saveButtonText;
            set
            {
                if (string.Equals(_saveButtonText, value))
                    return;

                _saveButtonText = value;
                RaisePropertyChanged(nameof(SaveButtonText));
            }
        }

        /// <summary>
        /// Each read of this property builds a new command. When a child is held, whether from
        /// Initialize or from an earlier onboarding save, the command calls UpdateChild. Saving
        /// again after returning to the page therefore edits the same record instead of adding a
        /// second one. The command cannot run while IsBusy is set.
        /// </summary>
        public ICommand SaveChildCommand => AwaitCommand.Create(() => _existingChild != null ? UpdateChild() : SaveChild(), _ => !IsBusy);
        public ICommand DeleteChildCommand => AwaitCommand.Create(DeleteChild);
        public ICommand SelectPhotoCommand => AwaitCommand.Create(AddPhoto);
        public ICommand SelectGenderCommand => AwaitCommand.Create<Gender>(selectedGender =>
        {
            Gender = selectedGender;
        });

        public ManageChildViewModel(INavigationService navigationService,
                                    IUserDialogs userDialogs,
                                    IBlobSignatureApiService blobSignatureApiService,
                                    IPhotoUploadService photoUploadService,
                                    IThemeHelper themeHelper,
                                    IChildManager childManager)
            : base(navigationService)
        {
            _userDialogs = userDialogs;
            _blobSignatureApiService = blobSignatureApiService;
            _photoUploadService = photoUploadService;
            _themeHelper = themeHelper;
            _childManager = childManager;

            // Not awaited, so the constructor returns before SASToken is set.
            TaskMonitor.Create(async () => SASToken = await _blobSignatureApiService.GetBlobReadAccessSignature(BlobContainerType.Profile));
        }

        public override void Initialize(object data)
        {
            // Item1 is the child to edit, or null to add a new one; Item2 marks onboarding.
            // Traced: (child, false) gives the EditChild title, the UpdateChild button and
            // IsEditing true. (null, true) keeps the AddChild title, shows Next and leaves
            // IsEditing false. (child, true) shows EditChild and Next with IsEditing false. Data
            // of any other type leaves every default in place.
            if (data is Tuple<Child, bool> childData)
            {
                if (childData.Item1 != null)
                {
                    _existingChild = childData.Item1;
                    PageTitle = MobileResources.EditChild;
                    Name = new ValidatableObject<string>
                    {
                        Value = _existingChild.Name
                    };
                    DateOfBirth = new ValidatableObject<DateTime>
                    {
                        Value = _existingChild.DateOfBirth
                    };
                    Gender = _existingChild.Gender;
                    IsPremature = _existingChild.IsPremature;
                    ImageUrl = _existingChild.ImageUrl;
                }

                SaveButtonText = childData.Item2 ? MobileResources.Next : MobileResources.UpdateChild;
                IsOnboarding = childData.Item2;
                IsEditing = childData.Item1 != null && !childData.Item2;
            }

            // Rules are added to the Name and DateOfBirth the page uses, after editing replaced them.
            SetupValidations();
        }

        /// <summary>
        /// Adds a non-empty rule to each of Name and DateOfBirth once per Initialize call. Gender,
        /// IsPremature and ImageUrl carry no rules.
        /// </summary>
        private void SetupValidations()
        {
            Name.Validations.Add(new IsNotNullOrEmptyRule<string>());
            DateOfBirth.Validations.Add(new IsNotNullOrEmptyRule<DateTime>());
        }

        private async Task AddPhoto()
        {
            IsUploading = true;
            // The signature refresh is not awaited, so it may finish before or after the new
            // ImageUrl is set.
            TaskMonitor.Create(async () => SASToken = await _blobSignatureApiService.GetBlobReadAccessSignature(BlobContainerType.Profile));
            string uploadedImage = await _photoUploadService.UploadPhotoFromGallery(CancellationToken.None);

            // A blank result, such as when no photo is chosen, keeps the previous image.
            if (!string.IsNullOrWhiteSpace(uploadedImage))
                ImageUrl = uploadedImage;

            IsUploading = false;
        }

        private async Task SaveChild()
        {
            // Invalid input returns silently, before IsBusy is set.
            if (!this.IsValid())
                return;

            IsBusy = true;

            Child savedChild;
            try
            {
                // If CreateChild throws, the exception leaves this method after the finally block,
                // and no navigation happens.
                savedChild = await _childManager.CreateChild(Name.Value, Gender, DateOfBirth.Value, IsPremature, ImageUrl);
            }
            finally
            {
                // The manager awaits with ConfigureAwait(false), so this code may resume off the UI
                // thread. The bound flag is therefore cleared on the main thread, also when the save fails.
                MainThread.BeginInvokeOnMainThread(() => IsBusy = false);
            }
            await PerformNavigation(savedChild);
        }

        private async Task UpdateChild()
        {
            // Also returns when no child is held, because the manager changes that object in
            // place.
            if (!this.IsValid() || _existingChild == null)
                return;

            IsBusy = true;
            try
            {
                // The manager mutates _existingChild itself, so the navigation below passes the
                // updated values.
                await _childManager.UpdateChild(_existingChild, Name.Value, Gender, DateOfBirth.Value, IsPremature, ImageUrl);
            }
            finally
            {
                MainThread.BeginInvokeOnMainThread(() => IsBusy = false);
            }
            await PerformNavigation(_existingChild);
        }

        private async Task DeleteChild()
        {
            // Only a child loaded through Initialize that has a non-blank Id can be deleted; a
            // page adding a child has nothing to delete.
            if (_existingChild == null || string.IsNullOrWhiteSpace(_existingChild.Id))
                return;

            IsBusy = true;

            // IsBusy stays set while the confirmation dialog is open, so the save command cannot
            // run in the meantime.
            bool shouldDelete = await _userDialogs.ConfirmAsync($"{string.Format(MobileResources.ConfirmDeletingChild, _existingChild.Name)}", MobileResources.DeleteChildTitle, MobileResources.Okay, MobileResources.Cancel);
            if (shouldDelete)
            {
                await _childManager.DeleteChild(_existingChild);
                // Returns with result true, as the save paths do outside onboarding.
                await NavigationService.NavigateBack(result: true);
            }

            // Runs whether or not the deletion was confirmed.
            MainThread.BeginInvokeOnMainThread(() => IsBusy = false);
        }

        private async Task PerformNavigation(Child child)
        {
            // During onboarding the saved child is kept as _existingChild and the flow moves on to
            // the onboarding settings page. Otherwise the page closes with result true.
            if (IsOnboarding)
            {
                _existingChild = child;
                await NavigationService.NavigateTo<OnboardingSettingsViewModel>();
            }
            else
                await NavigationService.NavigateBack(result: true);
        }
    }
}
