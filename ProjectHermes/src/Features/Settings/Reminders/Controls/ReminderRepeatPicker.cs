/*
 * A three-column picker for choosing a repeat interval in days, hours and minutes, each column fed
 * by its own list of numeric strings under a matching column header. The constructor fills the
 * headers and the three lists, then adds the lists to Options in the same order. Column indexes 0,
 * 1 and 2 therefore line up with day, hour and minute in both the headers and SelectedItem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ProjectHermes.Resources;
using Syncfusion.SfPicker.XForms;

namespace ProjectHermes.Features.Settings.Reminders.Controls
{
    public class ReminderRepeatPicker : SfPicker
    {
        private List<String> Days { get; } = new List<String>();
        private List<String> Hours { get; } = new List<String>();
        private List<String> Minutes { get; } = new List<String>();

        public ObservableCollection<string> Headers { get; } = new ObservableCollection<string>();
        public ObservableCollection<object> Options { get; } = new ObservableCollection<object>();

        /// <summary>
        /// Reads column 0 of the current selection; no selection or the blank day entry gives -1,
        /// otherwise the parsed number, so "3" gives 3.
        /// </summary>
        public int SelectedDay
        {
            get => string.IsNullOrWhiteSpace(((ObservableCollection<object>)SelectedItem)?[0].ToString())
                ? -1
                : int.Parse(((ObservableCollection<object>)SelectedItem)?[0].ToString());
        }

        /// <summary>
        /// Same as SelectedDay but for column 1, so the blank hour entry also gives -1.
        /// </summary>
        public int SelectedHour
        {
            get => string.IsNullOrWhiteSpace(((ObservableCollection<object>)SelectedItem)?[1].ToString())
                ? -1
                : int.Parse(((ObservableCollection<object>)SelectedItem)?[1].ToString());
        }

        public ReminderRepeatPicker()
        {
            PopulateHeaders();
            PopulateDays();
            PopulateHours();
            PopulateMinutes();
            PopulateOptions();

            ItemsSource = Options;
            ColumnHeaderText = Headers;
            HeaderText = MobileResources.Repeat;
            ShowColumnHeader = true;
        }

        private void PopulateHeaders()
        {
            Headers.Add(MobileResources.Days);
            Headers.Add(MobileResources.Hours);
            Headers.Add(MobileResources.Minutes);
        }

        private void PopulateDays()
        {
            // A single space stands for zero days, matching the blank string the selected-item
            // converter uses for a zero part; the numbers then run 1 to 60.
            Days.Add(" ");

            for (var i = 1; i <= 60; i++)
                Days.Add($"{i}");
        }

        private void PopulateHours()
        {
            // Blank again means zero hours, followed by 1 to 23.
            Hours.Add(" ");

            for (var i = 1; i <= 23; i++)
                Hours.Add($"{i}");
        }

        private void PopulateMinutes()
        {
            // Minutes have no blank entry; 0 to 59 covers zero directly.
            for (var i = 0; i <= 59; i++)
                Minutes.Add($"{i}");
        }

        private void PopulateOptions()
        {
            Options.Add(Days);
            Options.Add(Hours);
            Options.Add(Minutes);
        }
    }
}
