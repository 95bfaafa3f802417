/*
 * Message types for linking an in-app purchase to the caller: the Request names the platform,
 * purchase type, application, transaction, bundle and purchase token, and the Response carries no
 * data, so a reply on its own signals success. The Validator rejects Unknown for both enums and
 * requires every string except TransactionId, which it requires only when the platform is not
 * Android. Each rule is checked on its own, so one request can fail several of them at once.
 */
using FluentValidation;
using VelriVik.Mobile.InAppPurchase.Common.Enums;

namespace ProjectHermes.Common.Messages
{
    public class AssociateInAppPurchase
    {
        public AssociateInAppPurchase()
        {
        }

        public class Request
        {
            public Request()
            { }

            /// <summary>
            /// Sets every field from its arguments; the parameterless constructor instead leaves
            /// the strings empty and both enums at their default values.
            /// </summary>
            public Request(OperatingSystem operatingSystem, PurchaseType purchaseType, string applicationId, string transactionId, string bundleId, string purchaseToken)
            {
                OperatingSystem = operatingSystem;
                PurchaseType = purchaseType;
                ApplicationId = applicationId;
                TransactionId = transactionId;
                BundleId = bundleId;
                PurchaseToken = purchaseToken;
            }
            
            
            public OperatingSystem OperatingSystem { get; set; }
            public PurchaseType PurchaseType { get; set; }
            public string ApplicationId { get; set; } = "";
            public string TransactionId { get; set; } = "";
            public string BundleId { get; set; } = "";
            public string PurchaseToken { get; set; } = "";
        }

        public class Response
        {
            public Response()
            {
            }
        }
        
        
        public class Validator : AbstractValidator<Request>
        {
            public Validator()
            {
                // Must checks only for Unknown, so any other value of the enum passes.
                RuleFor(m => m.PurchaseType)
                    .Must(x => x != PurchaseType.Unknown)
                    .WithMessage("The Purchase Type must not be unknown");
                
                RuleFor(m => m.OperatingSystem)
                    .Must(x => x != OperatingSystem.Unknown)
                    .WithMessage("The Operating System must not be unknown");

                // If Android needs to be verified please set this to not be a NotEmpty Rule
                RuleFor(m => m.ApplicationId)
                    .NotEmpty()
                    .WithMessage("The Application Id cannot be empty");
                
                // Example: an Android request with an empty TransactionId passes this rule, while
                // the same request on any other platform, Unknown included, fails it.
                RuleFor(m => m.TransactionId)
                    .NotEmpty()
                    .When(x => x.OperatingSystem != OperatingSystem.Android)
                    .WithMessage("The Transaction Id cannot be empty");

                RuleFor(m => m.BundleId)
                    .NotEmpty()
                    .WithMessage("The Bundle Id cannot be empty");

                // This is the Receipt Too on iOS
                RuleFor(m => m.PurchaseToken)
                    .NotEmpty()
                    .WithMessage("The Purchase Token cannot be empty");
            }
        }
        
    }
    
}
