// Stand-in for Acr.UserDialogs: a busy or progress overlay.
using System;

namespace Acr.UserDialogs
{
    public class ProgressDialogConfig
    {
        public string Title { get; set; } = "Loading";
        public string CancelText { get; set; } = "Cancel";
        public Action OnCancel { get; set; }
        public bool IsDeterministic { get; set; }
        public MaskType MaskType { get; set; } = MaskType.Black;
        public bool AutoShow { get; set; } = true;
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        int PercentComplete { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }
}
