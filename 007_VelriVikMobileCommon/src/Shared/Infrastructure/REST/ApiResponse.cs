using System.Net;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.REST
{
    /// <summary>
    /// Result of an API call; on failure Message holds text ready to show and ProblemType holds the
    /// problem type from the server, if any.
    /// </summary>
    public class ApiResponse
    {
        public bool IsSuccess { get; }
        /// <summary>
        /// Null when no HTTP response was received, for example with no connection or a timeout.
        /// </summary>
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
}
