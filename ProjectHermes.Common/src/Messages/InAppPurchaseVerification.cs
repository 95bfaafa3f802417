/*
 * Holds only a verification response; its IsValid flag is false unless it is set directly or
 * passed to the one-argument constructor.
 */
namespace ProjectHermes.Common.Messages
{
    public class InAppPurchaseVerification
    {
        public class Response
        {
            public Response()
            {
            }

            public Response(bool isValid)
            {
                IsValid = isValid;
            }

            public bool IsValid { get; set; } = false;
        }
    }
}
