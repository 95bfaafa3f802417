using System.Net;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.REST
{
    /// <summary>
    /// Response is null on every failure.
    /// </summary>
    public class ApiResponse<TResponse> : ApiResponse where TResponse : class
    {
        public TResponse Response { get; }

        public ApiResponse(bool isSuccess, TResponse response = null, HttpStatusCode? httpCode = null, string message = null, string problemType = null) : base(isSuccess, httpCode, message, problemType)
        {
            Response = response;
        }
    }
}
