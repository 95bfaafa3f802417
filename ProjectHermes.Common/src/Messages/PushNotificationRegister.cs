/*
 * Registers a device for push notifications. The request takes its installation id, push channel
 * and operating system only through its constructor, and the response has no members. The
 * validator requires an operating system other than Unknown and a non-empty id and channel.
 */
using FluentValidation;

namespace ProjectHermes.Common.Messages
{
    public class PushNotificationRegister
    {
        public class Request
        {
            /// <summary>
            /// Stores the arguments as given, without checks, and there is no parameterless
            /// constructor. Null or blank values are caught only when Validator runs.
            /// </summary>
            public Request(string installationId, string pushChannel, VelriVik.Mobile.InAppPurchase.Common.Enums.OperatingSystem operatingSystem)
            {
                InstallationId = installationId;
                PushChannel = pushChannel;
                OperatingSystem = operatingSystem;
            }

            public string InstallationId { get; }

            public string PushChannel { get; }

            public VelriVik.Mobile.InAppPurchase.Common.Enums.OperatingSystem OperatingSystem { get; }
        }

        public class Response
        {
        }

        public class Validator : FluentValidation.AbstractValidator<PushNotificationRegister.Request>
        {
            public Validator()
            {
                // Rules run independently, so one request can report all three messages at once;
                // for example, an Unknown OS together with an empty id yields two failures.
                this.RuleFor(m => m.OperatingSystem)
                    .Must(x => x != VelriVik.Mobile.InAppPurchase.Common.Enums.OperatingSystem.Unknown)
                    .WithMessage("The Operating System must not be unknown");

                this.RuleFor(m => m.InstallationId)
                    .NotEmpty()
                    .WithMessage("The Installation Id cannot be empty");

                // NotEmpty also rejects a whitespace-only channel string.
                this.RuleFor(m => m.PushChannel)
                    .NotEmpty()
                    .WithMessage("The Push Channel cannot be empty");
            }
        }
    }
}
