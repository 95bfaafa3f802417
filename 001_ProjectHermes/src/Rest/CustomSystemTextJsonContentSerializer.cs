using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Refit;

namespace ProjectHermes.Rest
{
    /// <summary>
    /// Refit content serializer backed by System.Text.Json, so every request body and response is
    /// read and written with the one options instance given here.
    /// </summary>
    public sealed class CustomSystemTextJsonContentSerializer : IContentSerializer
    {
        private readonly JsonSerializerOptions _serializerOptions;

        public CustomSystemTextJsonContentSerializer(JsonSerializerOptions serializerOptions)
        {
            _serializerOptions = serializerOptions;
        }
        
        public async Task<T> DeserializeAsync<T>(HttpContent content)
        {
            await using var stream = await content.ReadAsStreamAsync().ConfigureAwait(false);
            return await JsonSerializer.DeserializeAsync<T>(stream, _serializerOptions).ConfigureAwait(false);
        }

        public Task<HttpContent> SerializeAsync<T>(T item)
        {
            // Serialization is synchronous, so the task is already complete; the body is sent as a
            // JSON string with the platform default encoding.
            return Task.FromResult<HttpContent>(new StringContent(JsonSerializer.Serialize(item, _serializerOptions), Encoding.Default, "application/json"));
        }
    }
}
