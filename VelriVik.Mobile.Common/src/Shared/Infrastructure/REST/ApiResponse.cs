/*
 * Result envelope for REST calls, holding a success flag, an optional HTTP status, a user-facing
 * message and a problem type; the generic subclass also carries the typed response body.
 */
using System.Net;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.REST
{
    public class ApiResponse
    {
        public bool IsSuccess { get; }
        public HttpStatusCode? HttpCode { get; }
        public string Message { get; set; }
        public string ProblemType { get; set; }

        public ApiResponse(bool isSuccess, HttpStatusCode? httpCode = null, string message = null, string problemType = null)
        {
            IsSuccess = isSuccess;
            HttpCode = httpCode;
            Message = message;
            ProblemType = problemType;
        }
    }

    public class ApiResponse<TResponse> : ApiResponse where TResponse : class
    {
        public TResponse Response { get; }

        /// <summary>
        /// Parameter order differs from the base: the response comes second, before the status
        /// code.
        /// </summary>
        public ApiResponse(bool isSuccess, TResponse response = null, HttpStatusCode? httpCode = null, string message = null, string problemType = null) : base(isSuccess, httpCode, message, problemType)
        {
            Response = response;
        }
    }
}
