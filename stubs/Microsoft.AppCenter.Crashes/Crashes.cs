// Stand-in for Microsoft.AppCenter.Crashes: the Crashes service, given to AppCenter.Start and called by the
// AppCenter log sink. The report filter is kept and errors are taken; nothing is sent anywhere.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public delegate bool ShouldProcessErrorReportCallback(ErrorReport report);

    public class Crashes
    {
        public static ShouldProcessErrorReportCallback ShouldProcessErrorReport { get; set; }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
        }
    }

    public class ErrorReport
    {
        public string StackTrace { get; }
    }
}
