/*
 * Message types for asking the server for an Apple sign-in URL: a Request with a state and a
 * nonce, a Validator that requires both, and a Response wrapping the generated URL, which can be
 * built empty or directly from the URL.
 */
using FluentValidation;

namespace ProjectHermes.Common.Messages
{
    public class AppleAuthUrlGenerator
    {
        public AppleAuthUrlGenerator()
        {
        }

        public class Request
        {
            public string State { get; set; } = "";
            public string Nonce { get; set; } = "";
            
        }

        public class Response
        {
            /// <summary>
            /// This property is settable, so a JSON deserialiser using the parameterless
            /// constructor can populate it.
            /// </summary>
            public string AuthRequestUrl { get; set; } = "";

            public Response()
            { }

            public Response(string authRequestUrl)
            {
                AuthRequestUrl = authRequestUrl;
            }

        }

        public class Validator : AbstractValidator<Request>
        {
            public Validator()
            {
                // NotEmpty also fails null and whitespace-only strings, so both values need
                // visible characters.
                RuleFor(m => m.State)
                    .NotEmpty()
                    .WithMessage("The State cannot be empty");
                
                RuleFor(m => m.Nonce)
                    .NotEmpty()
                    .WithMessage("The Nonce cannot be empty");
            }
        }
    }
    
    
        
}
