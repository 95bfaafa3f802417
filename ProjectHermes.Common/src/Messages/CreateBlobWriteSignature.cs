/*
 * Request and reply for writing a named file to a blob container. The response returns blob and
 * CDN URLs, an access key, a SAS URL and its UTC expiry. Validation requires a container type
 * other than Unknown and a non-empty file name.
 */
using System;
using FluentValidation;

namespace ProjectHermes.Common.Messages
{
    public class CreateBlobWriteSignature
    {
        public class Request
        {
            /// <summary>
            /// Left unset, this is 0, meaning Unknown, which the validator below rejects.
            /// </summary>
            public ProjectHermes.Common.Messages.Enums.BlobContainerType BlobContainerType { get; set; }

            public string FileName { get; set; } = string.Empty;
        }

        public class Response
        {
            public string BlobUrl { get; set; } = string.Empty;

            public string CdnUrl { get; set; } = string.Empty;

            public string AccessKey { get; set; } = string.Empty;

            public string BlobSASUrl { get; set; } = string.Empty;

            /// <summary>
            /// Defaults to the construction time taken from SystemTime until the handler sets the
            /// real expiry.
            /// </summary>
            public DateTimeOffset UtcExpiryTime { get; set; } = VelriVik.Common.Providers.SystemTime.UtcNow;
        }

        public class Validator : FluentValidation.AbstractValidator<CreateBlobWriteSignature.Request>
        {
            public Validator()
            {
                this.RuleFor(m => m.BlobContainerType)
                    .Must(x => x != ProjectHermes.Common.Messages.Enums.BlobContainerType.Unknown)
                    .WithMessage("Please Specify the Blob Container Type");

                this.RuleFor(m => m.FileName)
                    .NotEmpty()
                    .WithMessage("Filename cannot be empty");
            }
        }
    }
}
