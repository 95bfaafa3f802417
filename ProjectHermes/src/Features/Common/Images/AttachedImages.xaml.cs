/*
 * A reusable view that shows attached images and lets the user add one from the camera or the
 * gallery, exposing its state and callbacks as bindable properties. The constructor starts
 * fetching a read signature for the profile blob container, without awaiting it, and resolves the
 * upload, profile and navigation services from the app container. Both tap handlers go through
 * AttachImage. It ignores taps while an upload is running, sends users without premium access to
 * the purchase modal, and otherwise runs the chosen upload and passes the resulting blob name to
 * ImageAddedCommand.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DryIoc;
using VelriVik.Common.TaskMonitor;
using ProjectHermes.Database;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Media;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using VelriVik.Mobile.Common.Shared.Controls.FFImageLoading;
using VelriVik.Mobile.Common.Shared.Converters;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

namespace ProjectHermes.Features.Common.Images
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachedImages : ContentView
    {
        public static readonly BindableProperty ImagesProperty =
            BindableProperty.Create(
                nameof(Images),
                typeof(IEnumerable),
                typeof(AttachedImages));

        public static readonly BindableProperty ImageTappedCommandProperty =
            BindableProperty.Create(
                nameof(ImageTappedCommand),
                typeof(ICommand),
                typeof(AttachedImages));
        
        public static readonly BindableProperty ImageAddedCommandProperty =
            BindableProperty.Create(
                nameof(ImageAddedCommand),
                typeof(ICommand),
                typeof(AttachedImages));
        
        /// <summary>
        /// Set only by the constructor's background request, so it keeps its default null until
        /// that request completes.
        /// </summary>
        public static readonly BindableProperty SASTokenProperty =
            BindableProperty.Create(
                nameof(SASToken),
                typeof(string),
                typeof(AttachedImages));
        
        /// <summary>
        /// Guards AttachImage against re-entry. It is true only from just before the upload
        /// delegate runs until its finally block.
        /// </summary>
        public static readonly BindableProperty IsUploadingProperty =
            BindableProperty.Create(
                nameof(IsUploading),
                typeof(bool),
                typeof(AttachedImages));
        
        private readonly IPhotoUploadService _photoUploadService;
        private readonly IProfileRepository _profileRepository;
        private readonly INavigationService _navigationService;

        public IEnumerable Images
        {
            get => (IEnumerable) GetValue(ImagesProperty);
            set => SetValue(ImagesProperty, value);
        }
        
        
        public ICommand ImageTappedCommand
        {
            get => (ICommand) GetValue(ImageTappedCommandProperty);
            set => SetValue(ImageTappedCommandProperty, value);
        }
        
        public ICommand ImageAddedCommand
        {
            get => (ICommand) GetValue(ImageAddedCommandProperty);
            set => SetValue(ImageAddedCommandProperty, value);
        }
        
        public string SASToken
        {
            get => (string) GetValue(SASTokenProperty);
            set => SetValue(SASTokenProperty, value);
        }
        
        public bool IsUploading
        {
            get => (bool) GetValue(IsUploadingProperty);
            set => SetValue(IsUploadingProperty, value);
        }

        public AttachedImages()
        {
            InitializeComponent();
            
            // The constructor does not await this call, so the view is usable before SASToken has
            // a value.
            TaskMonitor.Create(async () =>
            {
                var service = App.Container.Resolve<IBlobSignatureApiService>();
                SASToken = await service.GetBlobReadAccessSignature(
                    ProjectHermes.Common.Messages.Enums.BlobContainerType.Profile);
            });

            _photoUploadService = App.Container.Resolve<IPhotoUploadService>();
            _profileRepository = App.Container.Resolve<IProfileRepository>();
            _navigationService = App.Container.Resolve<INavigationService>();
        }

        /// <summary>
        /// Both tap handlers pass CancellationToken.None, so an upload started here cannot be
        /// cancelled from this view.
        /// </summary>
        private async void OnCameraTapped(object sender, EventArgs e)
        {
            await AttachImage(() => _photoUploadService.UploadPhotoFromCamera(CancellationToken.None));
        }

        private async void OnPhotosTapped(object sender, EventArgs e)
        {
            await AttachImage(() => _photoUploadService.UploadPhotoFromGallery(CancellationToken.None));
        }
        
        /// <summary>
        /// imageSelection yields the blob name of the uploaded photo. A null, empty or whitespace
        /// result adds nothing.
        /// </summary>
        private async Task AttachImage(Func<Task<string>> imageSelection)
        {
            // A tap that arrives while an upload is running is dropped, not queued.
            if (IsUploading)
            {
                return;
            }

            var activeProfile = await _profileRepository.RetrieveActiveProfile();
            
            Serilog.Log.Logger.Information("Attach Photo Requested - Has Access : {HasAccess}", activeProfile.HasPremiumAccess);
            
            // This check returns before IsUploading is set, so the purchase path never leaves the
            // flag stuck at true.
            if (!activeProfile.HasPremiumAccess)
            {
                await _navigationService.NavigateToModal<InAppPurchases.PurchaseViewModel>();
                return;
            }

            IsUploading = true;
            
            // Exceptions from the delegate or the command are logged here and do not reach the
            // async void handlers that called this method.
            try
            {
                var blobName = await imageSelection();
                if (!string.IsNullOrWhiteSpace(blobName))
                {
                    // The blob name is the command parameter, so the bound command receives a
                    // name, not an image object.
                    ImageAddedCommand.Execute(blobName);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Logger.Error(ex, "Attach Photo Failed");
            }
            finally
            {
                // Reset in a finally block so a failed selection or command does not block
                // later taps.
                IsUploading = false;
            }
        }
    }
}
