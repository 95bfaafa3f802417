/*
 * Carries a request for a read signature on a blob container, and the reply with the access key
 * and its UTC expiry. The validator rejects requests whose container type is left at Unknown,
 * which is the enum's default value.
 */
using System;
using FluentValidation;

namespace ProjectHermes.Common.Messages
{
    public class CreateBlobReadSignature
    {
        public class Request
        {
            public ProjectHermes.Common.Messages.Enums.BlobContainerType BlobContainerType { get; set; }
        }

        public class Response
        {
            public string AccessKey { get; set; } = string.Empty;

            /// <summary>
            /// Initialized from SystemTime when the response is constructed, so an unset expiry
            /// reads as the moment of creation.
            /// </summary>
            public DateTimeOffset UtcExpiryTime { get; set; } = VelriVik.Common.Providers.SystemTime.UtcNow;
        }

        public class Validator : FluentValidation.AbstractValidator<CreateBlobReadSignature.Request>
        {
            public Validator()
            {
                this.RuleFor(m => m.BlobContainerType)
                    .Must(x => x != ProjectHermes.Common.Messages.Enums.BlobContainerType.Unknown)
                    .WithMessage("Please Specify the Blob Container Type");
            }
        }
    }
}
