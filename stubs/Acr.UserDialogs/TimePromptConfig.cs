// Stand-in for Acr.UserDialogs: a time picker and its answer.
using System;

namespace Acr.UserDialogs
{
    public class TimePromptConfig
    {
        public string Title { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public TimeSpan? SelectedTime { get; set; }
        public bool IsCancellable { get; set; } = true;
        public Action<TimePromptResult> OnAction { get; set; }
    }

    public class TimePromptResult
    {
        public TimePromptResult(bool ok, TimeSpan selectedTime)
        {
            Ok = ok;
            SelectedTime = selectedTime;
        }

        public bool Ok { get; }
        public TimeSpan SelectedTime { get; }
    }
}
