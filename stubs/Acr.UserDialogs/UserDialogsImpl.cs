// Stand-in for Acr.UserDialogs: the dialogs of the stand-in device. Each dialog that asks stays open
// until the host answers it; toasts, loading and progress overlays stay until hidden.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Draws nothing and needs no activity: each dialog, overlay and toast is only recorded in the
    /// lists below for the host to read and answer, whereas the library shows native Android views
    /// on the current activity.
    /// </summary>
    public class UserDialogsImpl : IUserDialogs
    {
        private const string OkText = "Ok";
        private const string CancelText = "Cancel";

        private readonly object _lock = new object();
        private readonly List<OpenDialog> _dialogs = new List<OpenDialog>();
        private readonly List<ProgressDialog> _progressDialogs = new List<ProgressDialog>();
        private readonly List<ShownToast> _toasts = new List<ShownToast>();
        private IProgressDialog _loading;

        #region Host

        /// <summary>
        /// The dialogs waiting for an answer, oldest first: the last one is on top.
        /// </summary>
        public IReadOnlyList<OpenDialog> OpenDialogs
        {
            get
            {
                lock (_lock)
                {
                    return _dialogs.ToArray();
                }
            }
        }

        /// <summary>
        /// The loading and progress overlays showing, oldest first.
        /// </summary>
        public IReadOnlyList<ProgressDialog> ProgressDialogs
        {
            get
            {
                lock (_lock)
                {
                    return _progressDialogs.ToArray();
                }
            }
        }

        /// <summary>
        /// The messages of the toasts showing, oldest first; a toast hides when its time is up.
        /// </summary>
        public IReadOnlyList<string> Toasts
        {
            get
            {
                lock (_lock)
                {
                    // Expired toasts are dropped only when this list is read, because no timer
                    // runs here; the library dismisses a toast on screen once its duration is up.
                    _toasts.RemoveAll(toast => toast.Until <= DateTime.UtcNow);
                    return _toasts.Select(toast => toast.Message).ToArray();
                }
            }
        }

        #endregion

        #region Alert and confirm

        public IDisposable Alert(string message, string title = null, string okText = null) =>
            Alert(new AlertConfig { Message = message, Title = title, OkText = okText });

        public IDisposable Alert(AlertConfig config) => ShowAlert(config, null);

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) =>
            AlertAsync(new AlertConfig { Message = message, Title = title, OkText = okText }, cancelToken);

        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null) =>
            Ask<object>(then => ShowAlert(config, then), cancelToken);

        public IDisposable Confirm(ConfirmConfig config) => ShowConfirm(config, null);

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null) =>
            ConfirmAsync(new ConfirmConfig { Message = message, Title = title, OkText = okText, CancelText = cancelText }, cancelToken);

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null) =>
            Ask<bool>(then => ShowConfirm(config, then), cancelToken);

        private OpenDialog ShowAlert(AlertConfig config, Action<object> then)
        {
            var ok = config.OkText ?? OkText;
            return Open(DialogKind.Alert, config.Title, config.Message, new[] { ok }, null, null, answer =>
                Is(answer, ok, OkText) ? () => { config.OnAction?.Invoke(); then?.Invoke(null); } : null);
        }

        private OpenDialog ShowConfirm(ConfirmConfig config, Action<bool> then)
        {
            var ok = config.OkText ?? OkText;
            var cancel = config.CancelText ?? CancelText;
            return Open(DialogKind.Confirm, config.Title, config.Message, new[] { ok, cancel }, null, null, answer =>
                Is(answer, ok, OkText) ? Done(config.OnAction, then, true)
                : Is(answer, cancel, CancelText) ? Done(config.OnAction, then, false)
                : null);
        }

        #endregion

        #region Action sheet

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            var options = config.Options.Append(config.Destructive).Append(config.Cancel).Where(option => option != null).ToArray();
            return Open(DialogKind.ActionSheet, config.Title, null, options.Select(option => option.Text).ToArray(), null, null, answer =>
            {
                var chosen = options.FirstOrDefault(option => string.Equals(option.Text, answer, StringComparison.OrdinalIgnoreCase))
                             ?? (Is(answer, null, CancelText) ? config.Cancel : null);
                return chosen == null ? null : () => chosen.Action?.Invoke();
            });
        }

        /// <summary>
        /// Answers the chosen button's text: one of the buttons, the destructive or the cancel text.
        /// </summary>
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons) =>
            Ask<string>(then => ActionSheet(new ActionSheetConfig
            {
                Title = title,
                Cancel = cancel == null ? null : new ActionSheetOption(cancel, () => then(cancel)),
                Destructive = destructive == null ? null : new ActionSheetOption(destructive, () => then(destructive)),
                Options = buttons.Select(button => new ActionSheetOption(button, () => then(button))).ToList()
            }), cancelToken);

        #endregion

        #region Prompts

        public IDisposable Prompt(PromptConfig config) => ShowPrompt(config, null);

        /// <summary>
        /// The placeholder argument is dropped, because this stub's PromptConfig has no
        /// Placeholder; the library passes it on as the input's hint text.
        /// </summary>
        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null) =>
            PromptAsync(new PromptConfig { Message = message, Title = title, OkText = okText, CancelText = cancelText, InputType = inputType }, cancelToken);

        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null) =>
            Ask<PromptResult>(then => ShowPrompt(config, then), cancelToken);

        public IDisposable DatePrompt(DatePromptConfig config) => ShowDatePrompt(config, null);

        public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null) =>
            Ask<DatePromptResult>(then => ShowDatePrompt(config, then), cancelToken);

        public Task<DatePromptResult> DatePromptAsync(string title = null, DateTime? selectedDate = null, CancellationToken? cancelToken = null) =>
            DatePromptAsync(new DatePromptConfig { Title = title, SelectedDate = selectedDate }, cancelToken);

        public IDisposable TimePrompt(TimePromptConfig config) => ShowTimePrompt(config, null);

        public Task<TimePromptResult> TimePromptAsync(TimePromptConfig config, CancellationToken? cancelToken = null) =>
            Ask<TimePromptResult>(then => ShowTimePrompt(config, then), cancelToken);

        public Task<TimePromptResult> TimePromptAsync(string title = null, TimeSpan? selectedTime = null, CancellationToken? cancelToken = null) =>
            TimePromptAsync(new TimePromptConfig { Title = title, SelectedTime = selectedTime }, cancelToken);

        public IDisposable Login(LoginConfig config) => ShowLogin(config, null);

        public Task<LoginResult> LoginAsync(string title = null, string message = null, CancellationToken? cancelToken = null) =>
            LoginAsync(new LoginConfig { Title = title, Message = message }, cancelToken);

        public Task<LoginResult> LoginAsync(LoginConfig config, CancellationToken? cancelToken = null) =>
            Ask<LoginResult>(then => ShowLogin(config, then), cancelToken);

        private OpenDialog ShowPrompt(PromptConfig config, Action<PromptResult> then)
        {
            var ok = config.OkText ?? OkText;
            var cancel = config.CancelText ?? CancelText;
            return Open(DialogKind.Prompt, config.Title, config.Message, new[] { ok, cancel }, config.InputType.ToString(), config.Text, answer =>
                Is(answer, cancel, CancelText)
                    ? Done(config.OnAction, then, new PromptResult(false, config.Text))
                    : Done(config.OnAction, then, new PromptResult(true, Is(answer, ok, OkText) ? config.Text ?? string.Empty : answer)));
        }

        /// <summary>
        /// The picker opens on the selected date (today when none), inside the allowed range; a typed date
        /// outside that range can't be picked.
        /// </summary>
        private OpenDialog ShowDatePrompt(DatePromptConfig config, Action<DatePromptResult> then)
        {
            var ok = config.OkText ?? OkText;
            var cancel = config.CancelText ?? CancelText;
            var selected = (config.SelectedDate ?? DateTime.Now).Date;
            if (selected > config.MaximumDate)
            {
                selected = config.MaximumDate.Value.Date;
            }

            if (selected < config.MinimumDate)
            {
                selected = config.MinimumDate.Value.Date;
            }

            var buttons = config.IsCancellable ? new[] { ok, cancel } : new[] { ok };
            return Open(DialogKind.DatePrompt, config.Title, null, buttons, "Date", selected.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), answer =>
            {
                if (config.IsCancellable && Is(answer, cancel, CancelText))
                {
                    return Done(config.OnAction, then, new DatePromptResult(false, selected));
                }

                var date = selected;
                if (!Is(answer, ok, OkText) && !DateTime.TryParse(answer, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    return null;
                }

                return date.Date < config.MinimumDate?.Date || date.Date > config.MaximumDate?.Date
                    ? null
                    : Done(config.OnAction, then, new DatePromptResult(true, date.Date));
            });
        }

        private OpenDialog ShowTimePrompt(TimePromptConfig config, Action<TimePromptResult> then)
        {
            var ok = config.OkText ?? OkText;
            var cancel = config.CancelText ?? CancelText;
            var now = DateTime.Now.TimeOfDay;
            var selected = config.SelectedTime ?? new TimeSpan(now.Hours, now.Minutes, 0);
            var buttons = config.IsCancellable ? new[] { ok, cancel } : new[] { ok };
            return Open(DialogKind.TimePrompt, config.Title, null, buttons, "Time", selected.ToString(@"hh\:mm", CultureInfo.InvariantCulture), answer =>
            {
                if (config.IsCancellable && Is(answer, cancel, CancelText))
                {
                    return Done(config.OnAction, then, new TimePromptResult(false, selected));
                }

                var time = selected;
                return Is(answer, ok, OkText) || TimeSpan.TryParse(answer, CultureInfo.InvariantCulture, out time)
                    ? Done(config.OnAction, then, new TimePromptResult(true, time))
                    : null;
            });
        }

        private OpenDialog ShowLogin(LoginConfig config, Action<LoginResult> then)
        {
            var ok = config.OkText ?? OkText;
            var cancel = config.CancelText ?? CancelText;
            return Open(DialogKind.Login, config.Title, config.Message, new[] { ok, cancel }, "Login", config.LoginValue, answer =>
            {
                if (Is(answer, cancel, CancelText))
                {
                    return Done(config.OnAction, then, new LoginResult(false, config.LoginValue, string.Empty));
                }

                if (Is(answer, ok, OkText))
                {
                    return Done(config.OnAction, then, new LoginResult(true, config.LoginValue ?? string.Empty, string.Empty));
                }

                var space = answer.IndexOf(' ');
                return space < 0
                    ? Done(config.OnAction, then, new LoginResult(true, answer, string.Empty))
                    : Done(config.OnAction, then, new LoginResult(true, answer[..space], answer[(space + 1)..]));
            });
        }

        #endregion

        #region Loading, progress and toasts

        public IProgressDialog Progress(ProgressDialogConfig config)
        {
            var dialog = new ProgressDialog(this, config);
            if (config.AutoShow)
            {
                dialog.Show();
            }

            return dialog;
        }

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null) =>
            Progress(CreateProgressConfig(title, onCancel, cancelText, show, maskType, false));

        public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null) =>
            Progress(CreateProgressConfig(title, onCancel, cancelText, show, maskType, true));

        /// <summary>
        /// One loading overlay at a time: a new one replaces the one showing.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null) =>
            Interlocked.Exchange(ref _loading, Loading(title, null, null, true, maskType))?.Dispose();

        public void HideLoading() => Interlocked.Exchange(ref _loading, null)?.Dispose();

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            var config = new ToastConfig(title);
            if (dismissTimer.HasValue)
            {
                config.Duration = dismissTimer.Value;
            }

            return Toast(config);
        }

        /// <summary>
        /// The toast is kept with its end time instead of being shown on screen; disposing it early
        /// takes it out of the list.
        /// </summary>
        public IDisposable Toast(ToastConfig cfg)
        {
            var toast = new ShownToast(this, cfg.Message, DateTime.UtcNow + cfg.Duration);
            lock (_lock)
            {
                _toasts.Add(toast);
            }

            return toast;
        }

        private static ProgressDialogConfig CreateProgressConfig(string title, Action onCancel, string cancelText, bool show, MaskType? maskType, bool isDeterministic)
        {
            var config = new ProgressDialogConfig { OnCancel = onCancel, AutoShow = show, IsDeterministic = isDeterministic };
            config.Title = title ?? config.Title;
            config.CancelText = cancelText ?? config.CancelText;
            config.MaskType = maskType ?? config.MaskType;
            return config;
        }

        internal bool IsShowing(ProgressDialog dialog)
        {
            lock (_lock)
            {
                return _progressDialogs.Contains(dialog);
            }
        }

        internal void SetShowing(ProgressDialog dialog, bool showing)
        {
            lock (_lock)
            {
                _progressDialogs.Remove(dialog);
                if (showing)
                {
                    _progressDialogs.Add(dialog);
                }
            }
        }

        private sealed class ShownToast : IDisposable
        {
            private readonly UserDialogsImpl _owner;

            public ShownToast(UserDialogsImpl owner, string message, DateTime until)
            {
                _owner = owner;
                Message = message;
                Until = until;
            }

            public string Message { get; }
            public DateTime Until { get; }

            public void Dispose()
            {
                lock (_owner._lock)
                {
                    _owner._toasts.Remove(this);
                }
            }
        }

        #endregion

        #region Open dialogs

        internal bool Close(OpenDialog dialog)
        {
            lock (_lock)
            {
                return _dialogs.Remove(dialog);
            }
        }

        /// <summary>
        /// Only adds the dialog to the open list for the host to answer, where the library would
        /// put a native dialog on screen.
        /// </summary>
        private OpenDialog Open(DialogKind kind, string title, string message, IReadOnlyList<string> options, string input, string value, Func<string, Action> answer)
        {
            var dialog = new OpenDialog(this, kind, title, message, options, input, value, answer);
            lock (_lock)
            {
                _dialogs.Add(dialog);
            }

            return dialog;
        }

        /// <summary>
        /// Shows a dialog and completes with its answer; cancelling the token closes the dialog unanswered.
        /// </summary>
        private static async Task<T> Ask<T>(Func<Action<T>, IDisposable> show, CancellationToken? cancelToken)
        {
            var answer = new TaskCompletionSource<T>();
            var token = cancelToken ?? CancellationToken.None;
            var dialog = show(result => answer.TrySetResult(result));
            using (token.Register(() =>
                   {
                       dialog.Dispose();
                       answer.TrySetCanceled(token);
                   }))
            {
                return await answer.Task.ConfigureAwait(false);
            }
        }

        private static Action Done<T>(Action<T> onAction, Action<T> then, T result) => () =>
        {
            onAction?.Invoke(result);
            then?.Invoke(result);
        };

        private static bool Is(string answer, string button, string word) =>
            string.Equals(answer, button, StringComparison.OrdinalIgnoreCase) || string.Equals(answer, word, StringComparison.OrdinalIgnoreCase);

        #endregion
    }
}
