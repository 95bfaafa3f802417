/*
 * Supplies HttpClient instances through Create, so callers get them from one injectable source.
 */
using System.Net.Http;

namespace ProjectHermes.Infrastructure.Factories
{
    public interface IHttpClientFactory
    {
        HttpClient Create();
    }
}
