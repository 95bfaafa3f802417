// Stand-in for Xamarin.Essentials: MediaPicker, the photo picker and camera, answered by the user through the host.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        /// <summary>
        /// The host's file stands in for the camera.
        /// </summary>
        public static bool IsCaptureSupported => true;

        /// <summary>
        /// The picker open now, null when none; the host answers it with a file.
        /// </summary>
        public static MediaPickerRequest Pending { get; private set; }

        /// <summary>
        /// Raised when the app opens the picker, for the host to show it.
        /// </summary>
        public static event EventHandler<MediaPickerRequest> Opened;

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Open(false, options);

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Open(true, options);

        private static Task<FileResult> Open(bool capture, MediaPickerOptions options)
        {
            var request = new MediaPickerRequest(capture, options?.Title);
            Pending = request;
            Opened?.Invoke(null, request);
            return request.Result;
        }

        internal static void Close(MediaPickerRequest request)
        {
            if (Pending == request)
            {
                Pending = null;
            }
        }
    }

    public class MediaPickerRequest
    {
        private readonly TaskCompletionSource<FileResult> _completion = new TaskCompletionSource<FileResult>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal MediaPickerRequest(bool capture, string title)
        {
            IsCapture = capture;
            Title = title;
        }

        /// <summary>
        /// True for the camera, false for the photo library.
        /// </summary>
        public bool IsCapture { get; }

        public string Title { get; }

        internal Task<FileResult> Result => _completion.Task;

        /// <summary>
        /// The user picks (or takes) the photo at the path: it is copied into the app's cache
        /// directory, as the device hands on picked photos. Null or empty cancels.
        /// </summary>
        public void Answer(string path)
        {
            FileResult result = null;
            if (!string.IsNullOrEmpty(path))
            {
                var cachedPath = Path.GetFullPath(Path.Combine(FileSystem.CacheDirectory, Path.GetFileName(path)));
                if (Path.GetFullPath(path) != cachedPath)
                {
                    File.Copy(path, cachedPath, true);
                }

                result = new FileResult(cachedPath);
            }

            MediaPicker.Close(this);
            _completion.TrySetResult(result);
        }
    }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }
}
