// The example's part of Android: it runs the activity through its lifecycle, reads the user's actions
// from standard input and, after each, shows the screen and what the app has put before the user.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Firebase.Messaging;
using Plugin.LocalNotification;
using Plugin.StoreReview;
using Xamarin.Essentials;

namespace Example
{
    /// <summary>
    /// Drives one activity from text commands. Run starts the lifecycle; for each input line, Act
    /// carries out the action and runs the main loop. Show then prints the screen, the open dialogs
    /// and notifications, and whatever external requests appeared since the last print.
    /// </summary>
    internal sealed class Session
    {
        /// <summary>
        /// RemoveEmptyEntries with TrimEntries collapses repeated spaces, so "tap   3" splits into
        /// "tap" and "3", and a blank line yields no words at all.
        /// </summary>
        private const StringSplitOptions Options = StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries;

        /// <summary>
        /// Appended to the refusal of an unknown action as the usage list.
        /// </summary>
        private const string Actions = "tap N | type N text | pick N item | toggle N | swipe N left|right | back | answer text | sleep | resume | link URI | notification N | push key=value... | wait [seconds] | quit";

        // Long enough for a tap's animation and the work it starts on the main thread.
        private static readonly TimeSpan Settle = TimeSpan.FromMilliseconds(300);

        /// <summary>
        /// Makes the lifecycle calls and runs the main loop; Show also reads its static
        /// StartedActivities list.
        /// </summary>
        private readonly Instrumentation _instrumentation = new Instrumentation();
        private readonly Activity _activity;
        private readonly Screen _screen;
        private readonly Func<FirebaseMessagingService> _messagingService;
        private readonly TextWriter _output;
        /// <summary>
        /// How many device requests, review requests and started activities Show has already
        /// printed. Show prints only the entries past these counts and then stores the new totals,
        /// so each request appears once.
        /// </summary>
        private int _deviceRequests;
        private int _reviewRequests;
        private int _startedActivities;

        public Session(Activity activity, Func<FirebaseMessagingService> messagingService, Screen screen, TextWriter output)
        {
            _activity = activity;
            _screen = screen;
            _messagingService = messagingService;
            _output = output;
        }

        private static UserDialogsImpl Dialogs => (UserDialogsImpl)UserDialogs.Instance;

        private static NotificationServiceImpl Notifications => (NotificationServiceImpl)NotificationCenter.Current;

        /// <summary>
        /// Returns 0 on quit, at the end of input, or when the activity finishes, and 1 after
        /// printing any exception that escapes. Create, start and resume run before the first Show.
        /// </summary>
        public int Run(TextReader input)
        {
            try
            {
                _instrumentation.CallActivityOnCreate(_activity, null);
                _instrumentation.CallActivityOnStart(_activity);
                _instrumentation.CallActivityOnResume(_activity);
                Pump(Settle);
                Show();
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    // Echoes piped commands, so the transcript shows each command next to its
                    // output.
                    if (Console.IsInputRedirected)
                    {
                        _output.WriteLine("> " + line);
                    }

                    // Splits the line into the action and the rest: "type 2 hello world" gives
                    // "type" and "2 hello world".
                    var words = line.Trim().Split(' ', 2, Options);
                    if (words.Length == 0)
                    {
                        continue;
                    }

                    if (words[0] == "quit")
                    {
                        return 0;
                    }

                    // An action with no argument, such as "back", has no second word and gets an
                    // empty rest.
                    var refusal = Act(words[0], words.ElementAtOrDefault(1) ?? "");
                    // After a refused action the screen is not reprinted.
                    if (refusal != null)
                    {
                        _output.WriteLine("! " + refusal);
                        continue;
                    }

                    // An action such as back can finish the activity; pause and stop then run, and
                    // the session ends without a final Show.
                    if (_activity.IsFinishing)
                    {
                        _instrumentation.CallActivityOnPause(_activity);
                        _instrumentation.CallActivityOnStop(_activity);
                        Pump(Settle);
                        _output.WriteLine("The app is closed.");
                        return 0;
                    }

                    Show();
                }

                return 0;
            }
            catch (Exception ex)
            {
                _output.WriteLine("The app stopped: " + ex);
                return 1;
            }
        }

        /// <summary>
        /// Carries out one action; the reason when it can't be done, else null.
        /// </summary>
        private string Act(string action, string rest)
        {
            // Splits the rest into a number and text: "2 hello world" gives 2 and "hello world". A
            // missing or non-numeric first word gives 0, which fails every number > 0 guard, so
            // "tap x" falls through to the unknown-action refusal.
            var words = rest.Split(' ', 2, Options);
            var number = int.TryParse(words.ElementAtOrDefault(0), out var n) ? n : 0;
            var text = words.ElementAtOrDefault(1);
            string refusal = null;
            switch (action)
            {
                case "tap" when number > 0:
                    refusal = _screen.Tap(number);
                    break;
                case "type" when number > 0:
                    // "type N" with no text types an empty string.
                    refusal = _screen.Type(number, text ?? "");
                    break;
                case "pick" when number > 0 && text != null:
                    refusal = _screen.Pick(number, text);
                    break;
                case "toggle" when number > 0:
                    refusal = _screen.Toggle(number);
                    break;
                case "swipe" when number > 0 && (text == "left" || text == "right"):
                    refusal = _screen.Swipe(number, text);
                    break;
                case "back":
                    _activity.OnBackPressed();
                    break;
                // Answers take the whole rest unsplit, so spaces in the answer are kept.
                case "answer" when rest != "":
                    refusal = Answer(rest);
                    break;
                case "sleep":
                    _instrumentation.CallActivityOnPause(_activity);
                    _instrumentation.CallActivityOnStop(_activity);
                    break;
                case "resume":
                    _instrumentation.CallActivityOnStart(_activity);
                    _instrumentation.CallActivityOnResume(_activity);
                    break;
                case "link" when rest != "":
                    // Delivers a view intent carrying the URI, as when a link opens the running
                    // activity.
                    _instrumentation.CallActivityOnNewIntent(_activity, new Intent().SetAction(Intent.ActionView).SetData(Android.Net.Uri.Parse(rest)));
                    break;
                case "notification" when number > 0:
                    // Notifications are numbered from 1 in the order Show prints them. The action
                    // is refused when the index is out of range or Tap returns false.
                    var notification = Notifications.ShownNotifications.ElementAtOrDefault(number - 1);
                    if (notification == null || !Notifications.Tap(notification.NotificationId))
                    {
                        refusal = $"there is no notification {number}";
                    }

                    break;
                case "push" when rest != "":
                    var message = new RemoteMessage.Builder("app");
                    // Each word is split at its first '=', so "body=a=b" gives key body with value
                    // "a=b", and a word without '=' gets an empty value.
                    foreach (var pair in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split('=', 2)))
                    {
                        message.AddData(pair[0], pair.ElementAtOrDefault(1) ?? "");
                    }

                    // Android hands data messages to the service on a background thread; the main thread runs meanwhile.
                    var delivery = Task.Run(() => _messagingService().OnMessageReceived(message.Build()));
                    // Wait(0) only polls, and the main loop runs in 20 ms slices meanwhile, so
                    // main-thread work the service posts still runs during delivery. If the
                    // service throws, Wait rethrows it as an AggregateException, which Run
                    // reports.
                    while (!delivery.Wait(0))
                    {
                        _instrumentation.RunMainLoopFor(TimeSpan.FromMilliseconds(20));
                    }
                    break;
                case "wait":
                    // Parses seconds with the invariant culture, so "1.5" means 1.5 s; a missing
                    // or unparsable value gives 2. The method returns before the Settle pump, and
                    // the screen is then shown.
                    Pump(TimeSpan.FromSeconds(double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) ? seconds : 2));
                    return null;
                default:
                    // Trim drops the trailing space left when rest is empty.
                    return $"not an action: {action} {rest}".Trim() + $"\n  actions: {Actions}";
            }

            // Gives each action's effects time to reach the screen before Show.
            Pump(Settle);
            return refusal;
        }

        /// <summary>
        /// The newest open dialog takes the answer first. Only when no dialog is open does a
        /// pending media pick get it: "cancel" answers null, and anything else must be the path of
        /// an existing file.
        /// </summary>
        private static string Answer(string answer)
        {
            var dialog = Dialogs.OpenDialogs.LastOrDefault();
            if (dialog != null)
            {
                return dialog.Answer(answer) ? null : $"the dialog takes no answer \"{answer}\"";
            }

            if (MediaPicker.Pending != null)
            {
                if (answer != "cancel" && !File.Exists(answer))
                {
                    return $"there is no file {answer}";
                }

                MediaPicker.Pending.Answer(answer == "cancel" ? null : answer);
                return null;
            }

            return "no dialog is open";
        }

        /// <summary>
        /// Runs the main thread's queue until it is idle, then for the given time more.
        /// </summary>
        private void Pump(TimeSpan duration)
        {
            // Drains the work already queued first; the fixed run that follows covers delayed work
            // such as animations.
            _instrumentation.WaitForIdleSync();
            _instrumentation.RunMainLoopFor(duration);
        }

        private void Show()
        {
            // Prints the screen, then dialogs, progress, the media picker, toasts and
            // notifications, and last only the new requests.
            _output.Write(_screen.Print(Xamarin.Forms.Application.Current));
            foreach (var dialog in Dialogs.OpenDialogs)
            {
                // A dialog with input "Name" and value "Ann" prints " <Name: Ann>"; without input
                // nothing is added.
                var input = dialog.Input == null ? "" : $" <{dialog.Input}{(string.IsNullOrEmpty(dialog.Value) ? "" : ": " + dialog.Value)}>";
                _output.WriteLine($"-- dialog ({dialog.Kind}): {dialog.Title} {dialog.Message}{input} [{string.Join("] [", dialog.Options)}]");
            }

            foreach (var progress in Dialogs.ProgressDialogs)
            {
                _output.WriteLine($"-- loading: {progress.Title}");
            }

            if (MediaPicker.Pending != null)
            {
                _output.WriteLine($"-- {(MediaPicker.Pending.IsCapture ? "camera" : "photo picker")}: {MediaPicker.Pending.Title} (answer with a file's path, or cancel)");
            }

            foreach (var toast in Dialogs.Toasts)
            {
                _output.WriteLine("-- toast: " + toast);
            }

            // Numbers match what the notification action expects.
            var number = 0;
            foreach (var notification in Notifications.ShownNotifications)
            {
                _output.WriteLine($"-- notification {++number}: {notification.Title} - {notification.Description}");
            }

            var deviceRequests = DeviceRequests.All;
            var reviewRequests = ((StoreReviewImplementation)CrossStoreReview.Current).Requests;
            var startedActivities = Instrumentation.StartedActivities;
            foreach (var request in deviceRequests.Skip(_deviceRequests))
            {
                _output.WriteLine("-- " + Describe(request));
            }

            foreach (var request in reviewRequests.Skip(_reviewRequests))
            {
                _output.WriteLine("-- " + request);
            }

            foreach (var intent in startedActivities.Skip(_startedActivities))
            {
                _output.WriteLine($"-- opened: {intent.Action} {intent.Data}");
            }

            _deviceRequests = deviceRequests.Count;
            _reviewRequests = reviewRequests.Count;
            _startedActivities = startedActivities.Count;
        }

        /// <summary>
        /// Any request that is not a share, open-file or email request is printed as a browser
        /// request through its ToString.
        /// </summary>
        private static string Describe(object request)
        {
            switch (request)
            {
                case ShareTextRequest text:
                    return $"share: {text.Title} {text.Text}";
                case ShareFileRequest file:
                    return $"share file: {file.Title} {file.File?.FullPath}";
                case OpenFileRequest open:
                    return $"open file: {open.Title} {open.File?.FullPath}";
                case EmailMessage email:
                    return $"email to {string.Join(", ", email.To)}: {email.Subject} {email.Body}";
                default:
                    return "browser: " + request;
            }
        }
    }
}
