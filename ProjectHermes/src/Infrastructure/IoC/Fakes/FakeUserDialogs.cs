/*
 * User dialog service that shows nothing: synchronous dialogs return null handles and async ones
 * complete at once with fixed answers. Confirmations come back declined. Date, time, text and
 * login prompts come back accepted with default or empty values. Progress and loading calls return
 * null dialogs or do nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Acr.UserDialogs;

namespace ProjectHermes.Infrastructure.IoC.Fakes
{
    public class FakeUserDialogs : IUserDialogs
    {
        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            // Returns a null disposable handle; calling Dispose on it directly would throw, though
            // a using statement skips null.
            return null;
        }

        public IDisposable Alert(AlertConfig config)
        {
            return null;
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            // Completes immediately, as if the alert had been dismissed.
            return Task.CompletedTask;
        }

        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Callbacks in the action sheet config are never invoked, since no sheet is shown.
        /// </summary>
        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            return null;
        }

        /// <summary>
        /// This returns a completed Task carrying the cancel text, as if the sheet were
        /// dismissed.
        /// </summary>
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            return Task.FromResult(cancel);
        }

        public IDisposable Confirm(ConfirmConfig config)
        {
            return null;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            // False reads as the user declining, so code guarded by a confirmation does not go
            // ahead.
            return Task.FromResult(false);
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            // The config overload gives the same declined answer.
            return Task.FromResult(false);
        }

        public IDisposable DatePrompt(DatePromptConfig config)
        {
            return null;
        }

        public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null)
        {
            // Reported as accepted with the default DateTime, which is DateTime.MinValue, whatever
            // the config holds.
            return Task.FromResult(new DatePromptResult(true, default));
        }

        public Task<DatePromptResult> DatePromptAsync(string title = null, DateTime? selectedDate = null, CancellationToken? cancelToken = null)
        {
            return Task.FromResult(new DatePromptResult(true, default));
        }

        public IDisposable TimePrompt(TimePromptConfig config)
        {
            return null;
        }

        public Task<TimePromptResult> TimePromptAsync(TimePromptConfig config, CancellationToken? cancelToken = null)
        {
            // Accepted with TimeSpan.MinValue, a large negative span, not zero.
            return Task.FromResult(new TimePromptResult(true, TimeSpan.MinValue));
        }

        public Task<TimePromptResult> TimePromptAsync(string title = null, TimeSpan? selectedTime = null, CancellationToken? cancelToken = null)
        {
            // The title overload gives the same accepted TimeSpan.MinValue result.
            return Task.FromResult(new TimePromptResult(true, TimeSpan.MinValue));
        }

        public IDisposable Prompt(PromptConfig config)
        {
            return null;
        }

        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null)
        {
            // Accepted with empty text, so callers see an OK with nothing typed.
            return Task.FromResult(new PromptResult(true, string.Empty));
        }

        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            // The config overload gives the same accepted empty-text result.
            return Task.FromResult(new PromptResult(true, string.Empty));
        }

        public IDisposable Login(LoginConfig config)
        {
            return null;
        }

        public Task<LoginResult> LoginAsync(string title = null, string message = null, CancellationToken? cancelToken = null)
        {
            // Accepted with empty login and password strings.
            return Task.FromResult(new LoginResult(true, string.Empty, string.Empty));
        }

        public Task<LoginResult> LoginAsync(LoginConfig config, CancellationToken? cancelToken = null)
        {
            return Task.FromResult(new LoginResult(true, string.Empty, string.Empty));
        }

        public IProgressDialog Progress(ProgressDialogConfig config)
        {
            // Returns a null dialog, so callers that set progress on it or dispose it directly
            // would hit a null reference.
            return null;
        }

        /// <summary>
        /// Loading returns null like Progress, and onCancel is never called.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            return null;
        }

        public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            return null;
        }

        /// <summary>
        /// No loading indicator is shown, and HideLoading has nothing to hide.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
        }

        public void HideLoading()
        {
        }

        /// <summary>
        /// Toasts are not shown and return a null handle.
        /// </summary>
        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            return null;
        }

        public IDisposable Toast(ToastConfig cfg)
        {
            return null;
        }
    }
}
