/*
 * Declares an HTTP client wrapper with get, post, put, delete, file-upload and download calls that
 * report through Result or Result<T>, except the two stream posts, which return a raw Stream. Most
 * overloads split the URL into a base address and an inside address and take an optional header
 * dictionary that defaults to null.
 */
using SharedKernel.Common.Objects;
using SharedKernel.Common.Utilities;
using System.Net.Http.Headers;

namespace SharedKernel.Common.Interfaces
{
    public interface IContextHttpClient
    {
        public Task<Result> Get(string address);
        public Task<Result<string>> Download(string url, string baseAddress);
        public Task<Result<T>> Get<T>(string address, bool camelCase = true) where T : class;
        public Task<Result<T>> Get<T>(string baseAddress, string insideAddress, Dictionary<string, string> headers = null, bool camelCase = true) where T : class;

        /// <summary>
        /// This Post takes pascalCase, which defaults to false, while the Post that also returns a
        /// TResponse takes camelCase, which defaults to true.
        /// </summary>
        public Task<Result> Post<T>(string baseAddress, string insideAddress, T tmodel, Dictionary<string, string> headers = null, bool pascalCase = false) where T : class;
        public Task<Result> Put<T>(string baseAddress, string insideAddress, T tmodel, Dictionary<string, string> headers = null) where T : class;
        public Task<Result> Delete(string baseAddress, string insideAddress, Dictionary<string, string> headers = null);
        public Task<Result> Delete<T>(string baseAddress, string insideAddress, T tmodel, Dictionary<string, string> headers = null) where T : class;
        /// <summary>
        /// Unlike the other Delete overloads, this one takes a single address and returns
        /// Result&lt;string&gt;.
        /// </summary>
        public Task<Result<string>> Delete(string address);
        public Task<Result<TResponse>> Post<T, TResponse>(string baseAddress, string insideAddress, T tmodel, Dictionary<string, string> headers = null, bool camelCase = true) where T : class;
        public Task<Stream> PostStream<T>(string baseAddress, string insideAddress, T tmodel, Dictionary<string, string> headers = null) where T : class;
        /// <summary>
        /// Takes one SingleHeader, null by default, instead of a header dictionary.
        /// </summary>
        public Task<Stream> PostStreamSingleHeader<T>(string baseAddress, string insideAddress, T tmodel, SingleHeader header = null) where T : class;
        public Task<Result<TResponse>> PostFile<TResponse>(string baseAddress, string insideAddress, string filePath, string fileKey, Dictionary<string, string> values, bool camelCase = true);
        /// <summary>
        /// Sends the file as a base64 string instead of a path, and values is optional here but
        /// required in PostFile.
        /// </summary>
        public Task<Result<TResponse>> PostFileInBase64<TResponse>(string baseAddress, string insideAddress, string fileBase64, string fileKey, Dictionary<string, string> values = null, bool camelCase = true);

        public Task<Result<string>> PostFileInBase64(string baseAddress, string insideAddress, string fileBase64, string fileKey);
        Task<Result<string>> Post<T>(string address, T tmodel, Dictionary<string, string> values = null) where T : class;
        Task<Result<T>> PostFile<T>(string url, MultipartFormDataContent content, bool camelCase = true);
        Task<Result<string>> DownloadImage(string url, string baseAddress);

    }
}
