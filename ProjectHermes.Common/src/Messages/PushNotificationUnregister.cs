/*
 * Unregisters a device by installation id. The id is set only through the constructor, the
 * response has no members, and the validator rejects a null, empty or whitespace id.
 */
using FluentValidation;

namespace ProjectHermes.Common.Messages
{
    public class PushNotificationUnregister
    {
        public class Request
        {
            public Request(string installationId)
            {
                InstallationId = installationId;
            }

            public string InstallationId { get; }
        }

        public class Response
        {
        }

        public class Validator : FluentValidation.AbstractValidator<PushNotificationUnregister.Request>
        {
            public Validator()
            {
                this.RuleFor(m => m.InstallationId)
                    .NotEmpty()
                    .WithMessage("The Installation Id cannot be empty");
            }
        }
    }
}
