/*
 * Defines the sync exchange. The client sends its last sync time along with its local children,
 * child events and general events, and the response carries the same three collections back.
 * Validator keeps LastSyncDate between Constants.Date.MinimumSyncDate and the end of the current
 * UTC day, as read from SystemTime.
 */
using System;
using System.Collections.Generic;
using FluentValidation;
using VelriVik.Common.ExtensionMethods;

namespace ProjectHermes.Common.Messages
{
    public class ClientSync
    {
        public class Request
        {
            /// <summary>
            /// Defaults to midnight on 1 January 2020 at UTC offset zero when the client leaves it
            /// unset.
            /// </summary>
            public DateTimeOffset LastSyncDate { get; set; } = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.FromHours(0d));

            /// <summary>
            /// This and the other collections start as empty lists, so a newly constructed message
            /// has no null collections to guard against.
            /// </summary>
            public IList<ProjectHermes.Common.Representations.Child.Child> Children { get; set; } = new List<ProjectHermes.Common.Representations.Child.Child>();

            public IList<ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent> ChildEvents { get; set; } = new List<ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent>();

            public IList<ProjectHermes.Common.Representations.DailyGeneralEvent.DailyGeneralEvent> GeneralEvents { get; set; } = new List<ProjectHermes.Common.Representations.DailyGeneralEvent.DailyGeneralEvent>();

            /// <summary>
            /// Both strings default to empty rather than null; no validation rule covers them.
            /// </summary>
            public string ApplicationVersion { get; set; } = string.Empty;

            public string ClientSource { get; set; } = string.Empty;
        }

        public class Response
        {
            public IList<ProjectHermes.Common.Representations.Child.Child> Children { get; set; } = new List<ProjectHermes.Common.Representations.Child.Child>();

            public IList<ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent> ChildEvents { get; set; } = new List<ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent>();

            public IList<ProjectHermes.Common.Representations.DailyGeneralEvent.DailyGeneralEvent> GeneralEvents { get; set; } = new List<ProjectHermes.Common.Representations.DailyGeneralEvent.DailyGeneralEvent>();
        }

        public class Validator : FluentValidation.AbstractValidator<ClientSync.Request>
        {
            public Validator()
            {
                this.RuleFor(m => m.LastSyncDate)
                    .GreaterThanOrEqualTo(x => Constants.Date.MinimumSyncDate)
                    .WithMessage("The Last Sync Date must be greater than 1 Jan 2020");

                // The lambda overload evaluates SystemTime.UtcNow.EndOfDay() on each validation
                // call, so the upper bound follows the clock instead of being fixed when the
                // validator is built.
                this.RuleFor(m => m.LastSyncDate)
                    .LessThanOrEqualTo(x => VelriVik.Common.Providers.SystemTime.UtcNow.EndOfDay())
                    .WithMessage("The Last Sync Date must be less than or equal to today");
            }
        }
    }
}
