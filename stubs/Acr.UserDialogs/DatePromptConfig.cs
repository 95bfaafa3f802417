// Stand-in for Acr.UserDialogs: a date picker and its answer.
using System;

namespace Acr.UserDialogs
{
    public class DatePromptConfig
    {
        public string Title { get; set; }
        /// <summary>
        /// Null by default here; the library starts OkText at Ok and CancelText at Cancel.
        /// </summary>
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public DateTime? SelectedDate { get; set; }
        public DateTime? MinimumDate { get; set; }
        public DateTime? MaximumDate { get; set; }
        public bool IsCancellable { get; set; } = true;
        public iOSPickerStyle iOSPickerStyle { get; set; }
        public Action<DatePromptResult> OnAction { get; set; }
    }

    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }

        public bool Ok { get; }
        public DateTime SelectedDate { get; }
    }
}
