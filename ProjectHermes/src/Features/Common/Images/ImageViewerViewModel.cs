/*
 * Backs a page that shows a set of images, lets the user delete the selected one after confirming,
 * and navigates back. On the way back it returns the remaining list only if something was deleted.
 * The constructor starts a background request for a read-access signature on the profile blob
 * container. When the signature arrives, the SASToken setter also raises change notification for
 * Images, so image bindings are read again with the token. Initialize must receive a tuple made of
 * an image-string collection and the string of the image to select first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Acr.UserDialogs;
using ProjectHermes.Common.Messages.Enums;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;

namespace ProjectHermes.Features.Common.Images
{
    public class ImageViewerViewModel : BasePageViewModel
    {
        #region Fields

        ObservableCollection<BindingObject> _images = new ObservableCollection<BindingObject>();
        /// <summary>
        /// Starts as a placeholder wrapping an empty string and keeps that value if Initialize gets
        /// data of another shape.
        /// </summary>
        BindingObject _selectedImage = new BindingObject(string.Empty);
        /// <summary>
        /// Stays empty until the constructor's background request finishes.
        /// </summary>
        string _SASToken = string.Empty;

        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Set once any image has been deleted, and decides whether navigating back returns a
        /// result.
        /// </summary>
        private bool _hasChanges;

        #endregion

        #region Constructors

        public ImageViewerViewModel(
            INavigationService navigationService,
            IUserDialogs userDialogs,
            IBlobSignatureApiService blobSignatureApiService)
            : base(navigationService)
        {
            _userDialogs = userDialogs;

            // The request is not awaited, so the constructor returns before the token is known,
            // and the setter later publishes it.
            VelriVik.Common.TaskMonitor.TaskMonitor.Create(async () =>
            {
                var result = await blobSignatureApiService.GetBlobReadAccessSignature(BlobContainerType.Profile);
                this.SASToken = result;
            });
        }

        #endregion

        #region Page Lifecycle

        public override void Initialize(object data)
        {
            // Any other data shape leaves Images empty and SelectedImage as the placeholder.
            if (data is ValueTuple<ObservableCollection<string>, string> parameters)
            {
                var (Images, SelectedImage) = parameters;
                this.Images = new ObservableCollection<BindingObject>(Images.Select(x => new BindingObject(x)));
                // Matches by each item's Value as a string. If nothing matches, the first image is
                // used, and an empty list gives null.
                this.SelectedImage = this.Images.FirstOrDefault(x => x.Value.ToString() == SelectedImage) ?? this.Images.FirstOrDefault();
            }
        }

        #endregion

        #region Properties

        public ObservableCollection<BindingObject> Images
        {
            get => _images;
            set
            {
                if (Equals(this.Images, value)) return;
                _images = value;
                
                // CloseCommand builds a new command on every read, so raising this makes bindings
                // fetch a fresh one.
                this.RaisePropertyChanged(nameof(this.CloseCommand));
                RaisePropertyChanged();
            }
        }

        public BindingObject SelectedImage
        {
            get => _selectedImage;
            set
            {
                if (Equals(_selectedImage, value)) return;
                _selectedImage = value;
                RaisePropertyChanged();
            }
        }

        public string SASToken
        {
            get => _SASToken;
            set
            {
                if (string.Equals(_SASToken, value, StringComparison.Ordinal)) return;
                _SASToken = value;
                
                // Notifying Images makes bindings on the images re-evaluate now that the token is
                // available.
                this.RaisePropertyChanged(nameof(this.Images));
                this.RaisePropertyChanged(nameof(this.CloseCommand));
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Commands

        [DoNotNotify]
        public ICommand DeleteImageCommand => AwaitCommand.Create(DeleteImage);

        [DoNotNotify]
        public ICommand CloseCommand => AwaitCommand.Create(this.NavigateBack);

        #endregion

        #region Android

        protected override bool OnAndroidBackButtonPressed()
        {
            // The hardware back button goes through the same path as CloseCommand, so deletions
            // are still reported to the previous page.
            this.NavigateBack();
            return true;
        }

        #endregion

        #region Helper Methods

        private void NavigateBack()
        {
            // When nothing was deleted, navigates back with no result. Otherwise it passes the
            // remaining values as a list of strings.
            if (_hasChanges == false)
            {
                this.NavigationService.NavigateBack(true);
                return;
            }

            this.NavigationService.NavigateBack(this.Images.Select(x => x.Value.ToString()).ToList(), true);
        }

        private async Task DeleteImage()
        {
            var result = await _userDialogs.ConfirmAsync(
                MobileResources.DeleteImageDetails,
                MobileResources.DeleteImageHeader,
                MobileResources.Okay,
                MobileResources.Cancel);

            if(result)
            {
                // Removes whichever image is currently selected. SelectedImage itself is not
                // reassigned here.
                this.Images.Remove(this.SelectedImage);
                _hasChanges = true;

                // Deleting the last image closes the viewer, and because _hasChanges is now true,
                // an empty list is returned.
                if (this.Images.Count == 0)
                    this.NavigateBack();
            }
        }

        #endregion
    }
}
