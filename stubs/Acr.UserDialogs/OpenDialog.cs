// Stand-in for Acr.UserDialogs: a dialog open on the stand-in device until the user answers it.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public enum DialogKind
    {
        Alert,
        Confirm,
        ActionSheet,
        Prompt,
        DatePrompt,
        TimePrompt,
        Login
    }

    public class OpenDialog : IDisposable
    {
        private readonly UserDialogsImpl _owner;
        private readonly Func<string, Action> _answer;

        internal OpenDialog(UserDialogsImpl owner, DialogKind kind, string title, string message, IReadOnlyList<string> options, string input, string value, Func<string, Action> answer)
        {
            _owner = owner;
            _answer = answer;
            Kind = kind;
            Title = title;
            Message = message;
            Options = options;
            Input = input;
            Value = value;
        }

        public DialogKind Kind { get; }
        public string Title { get; }
        public string Message { get; }

        /// <summary>
        /// The buttons, in the order shown.
        /// </summary>
        public IReadOnlyList<string> Options { get; }

        /// <summary>
        /// What the user types: null for buttons only, else the prompt's InputType name, "Date" (yyyy-MM-dd),
        /// "Time" (HH:mm) or "Login" (user name, a space, then the password).
        /// </summary>
        public string Input { get; }

        /// <summary>
        /// The value the input starts with.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Takes the user's answer: a button's text, "ok" or "cancel", or for an input the typed value (which
        /// presses OK). The dialog closes and its caller gets the answer. An answer that fits nothing leaves
        /// the dialog open and returns false.
        /// </summary>
        public bool Answer(string answer)
        {
            var complete = _answer(answer?.Trim() ?? string.Empty);
            if (complete == null || !_owner.Close(this))
            {
                return false;
            }

            complete();
            return true;
        }

        /// <summary>
        /// Closes the dialog without an answer, as the caller does by disposing it.
        /// </summary>
        public void Dispose() => _owner.Close(this);
    }
}
