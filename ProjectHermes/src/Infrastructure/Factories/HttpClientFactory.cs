/*
 * Builds a new HttpClient on each call, aimed at the configured function base address and asking
 * for gzip responses.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace ProjectHermes.Infrastructure.Factories
{
    public class HttpClientFactory : IHttpClientFactory
    {
        public HttpClient Create()
        {
            var httpClient = new HttpClient
            {
                BaseAddress = new System.Uri(AppSettings.Connectivity.AzureFunctionBaseAddress)
            };

            // Clearing first leaves gzip as the only default header this method sets.
            httpClient.DefaultRequestHeaders.Clear();
            httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));

            return httpClient;
        }
    }
}
