/*
 * Request to link an account by id, which is validated as non-empty, and a response whose success
 * flag is derived from its error text rather than set separately.
 */
using FluentValidation;

namespace ProjectHermes.Common.Messages
{
    public class LinkAccount
    {
        public class Request
        {
            public string AccountId { get; set; } = string.Empty;
        }

        public class Response
        {
            public Response()
            {
            }

            public Response(string errorMessage)
            {
                // Success is inferred from the message. For example, new Response("") or new
                // Response(null) gives IsSuccessful true, while new Response("Not found") gives
                // false.
                IsSuccessful = string.IsNullOrWhiteSpace(errorMessage);

                ErrorMessage = errorMessage;
            }

            /// <summary>
            /// Through the parameterless constructor this stays false with an empty ErrorMessage
            /// until it is set.
            /// </summary>
            public bool IsSuccessful { get; set; } = false;

            public string ErrorMessage { get; set; } = string.Empty;
        }

        public class Validator : FluentValidation.AbstractValidator<LinkAccount.Request>
        {
            public Validator()
            {
                this.RuleFor(m => m.AccountId)
                    .NotEmpty()
                    .WithMessage("The Account Id cannot be empty");
            }
        }
    }
}
