// Stand-in for Acr.UserDialogs: a busy or progress overlay, kept for the host to show until hidden.
namespace Acr.UserDialogs
{
    public class ProgressDialog : IProgressDialog
    {
        private readonly UserDialogsImpl _owner;
        private readonly ProgressDialogConfig _config;

        internal ProgressDialog(UserDialogsImpl owner, ProgressDialogConfig config)
        {
            _owner = owner;
            _config = config;
            Title = config.Title;
        }

        public string Title { get; set; }
        public int PercentComplete { get; set; }
        public bool IsShowing => _owner.IsShowing(this);
        public bool IsDeterministic => _config.IsDeterministic;

        /// <summary>
        /// The cancel button's text, or null when the caller gave no cancel action.
        /// </summary>
        public string CancelText => _config.OnCancel == null ? null : _config.CancelText;

        public void Show() => _owner.SetShowing(this, true);

        public void Hide() => _owner.SetShowing(this, false);

        public void Dispose() => Hide();

        /// <summary>
        /// The user presses the cancel button: the overlay hides and the caller's cancel action runs.
        /// </summary>
        public bool Cancel()
        {
            if (CancelText == null || !IsShowing)
            {
                return false;
            }

            Hide();
            _config.OnCancel();
            return true;
        }
    }
}
