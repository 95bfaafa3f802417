/*
 * Carries an Apple authorisation code exchange: a Request with the code, the sign-in flow and a
 * state value, a Validator that checks it, and a Response holding the refresh, access and ID
 * tokens. Building a Response with a callback URI also composes a redirect URL that carries the
 * three tokens as query parameters and is left out of JSON output.
 */
using FluentValidation;
using ProjectHermes.Common.Messages.Enums;
using System.Text.Json.Serialization;

namespace ProjectHermes.Common.Messages
{
    public class AppleAuthTokenExchange
    {
        public AppleAuthTokenExchange()
        {
            
        }

        public class Request
        {
            public AuthenticationFlow AuthenticationFlow { get; set; }
            
            public string AuthorisationCode { get; set; } = "";
            
            public string State { get; set; } = "";
        }
        
        public class Response
        {

            public Response()
            {}
            
            public Response(string callbackUri, string refreshToken, string accessToken, string idToken)
            {
                RefreshToken = refreshToken;
                AccessToken = accessToken;
                IdToken = idToken;
                ResponseUrl = callbackUri + "?access_token=" + AccessToken + "&refresh_token=" + RefreshToken + "&id_token=" + IdToken;
            }
                
            public string RefreshToken { get; set; } = "";
            public string AccessToken { get; set; } = "";
            public string IdToken { get; set; } = "";

            /// <summary>
            /// Only the four-argument constructor sets this, so a Response made empty or read back
            /// from JSON keeps it as an empty string.
            /// </summary>
            [JsonIgnore] public string ResponseUrl { get; private set; } = "";
        }
        
        public class Validator : AbstractValidator<Request>
        {
            public Validator()
            {
                
                RuleFor(m => m.AuthorisationCode)
                    .NotEmpty()
                    .WithMessage("The Authorisation Code cannot be empty");

                RuleFor(m => m.AuthenticationFlow)
                    .Must(x => x != AuthenticationFlow.Unknown)
                    .WithMessage("The Authentication Flow Cannot be Unknown");
                
                // Only require state if server directed
                RuleFor(m => m.State)
                    .NotEmpty()
                    .When(x => x.AuthenticationFlow == AuthenticationFlow.ServerDirected)
                    .WithMessage("The State cannot be empty for Server Directed Flow");
            }
        }
        
    }
    
    
}
