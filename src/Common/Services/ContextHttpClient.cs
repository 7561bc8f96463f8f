/*
 * Wraps outgoing HTTP calls to other services in Result values, and saves downloaded media files
 * to local disk. Most methods take a new client from the injected factory, add the caller's
 * headers to that client only, send the request, read the body as text, then map the status code:
 * 200 (201 too for some) is success, 400 returns the body, 404 returns a fixed message, and other
 * codes return the body in Development or a fixed message elsewhere. Successful JSON bodies are
 * read with System.Text.Json, by default with camelCase names. The two stream methods and the last
 * PostFile keep their own rules.
 */
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using SharedKernel.Common.Extenstions;
using SharedKernel.Common.Interfaces;
using SharedKernel.Common.Objects;
using SharedKernel.Common.Utilities;
using HttpClient = System.Net.Http.HttpClient;

namespace SharedKernel.Common.Services;

/// <summary>
/// All fields are set once in the constructor. Each request builds its own client, content and
/// response, so no per-call state is kept on the instance.
/// </summary>
public class ContextHttpClient : IContextHttpClient
{
    
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<ContextHttpClient> _logger;
    /// <summary>
    /// Read only through IsDevelopment(). It decides whether a raw error body from the remote
    /// service is handed back to callers or replaced by a fixed message.
    /// </summary>
    private readonly IHostEnvironment _hostEnvironment;

    public ContextHttpClient(IHttpClientFactory httpClientFactory, ILogger<ContextHttpClient> logger,
        IHostEnvironment hostEnvironment)
    {
        _httpClientFactory = httpClientFactory;
        _logger = logger;
        _hostEnvironment = hostEnvironment;
    }

    /// <summary>
    /// Success means exactly 200, so a 201 or 204 reply takes the error path. The body is logged
    /// before the Development check, so unlike the Post, Put and Delete methods this one logs
    /// failures in every environment.
    /// </summary>
    public async Task<Result> Get(string address)
    {
        var client = _httpClientFactory.CreateClient();
        // A null address becomes an empty relative URI. That resolves only if the factory's
        // default client has a BaseAddress; otherwise HttpClient throws instead of returning a
        // Result.
        var response = await client.GetAsync(address ?? "");
        // The body is read before the status check so the same text can be the success value, the
        // log entry or the Development error.
        var responseContent = await response.Content.ReadAsStringAsync();
        if (response.StatusCode == HttpStatusCode.OK)
        {
            return Result.Ok(responseContent);
        }

        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return Result.Fail("یافت نشد");
        }

        _logger.LogError(responseContent);


        if (_hostEnvironment.IsDevelopment())
        {
            return Result.Fail(responseContent);
        }

        return Result.Fail("سرویس در دسترس نیست");
    }

    /// <summary>
    /// Streams the response into a new file under a per-call GUID folder and returns a path built
    /// from baseAddress. The file is always named with an mp3 extension, whatever content type the
    /// server sends.
    /// </summary>
    public async Task<Result<string>> Download(string url, string baseAddress)
    {
        var httpResponse =
            await _httpClientFactory.CreateClient().GetAsync(url);

        // Any non-2xx status stops here, before a directory is created, so an error page is never
        // saved.
        if (!httpResponse.IsSuccessStatusCode)
        {
            return Result.Fail<string>("سرویس در دسترس نیست");
        }

        var content = await httpResponse.Content.ReadAsStreamAsync();
        var path = Path.Combine("c:/", "images");
        var directoryGuid = Guid.NewGuid().ToString();
        // Because "c:/" already ends in a separator, Path.Combine gives "c:/images", and this line
        // makes it "c:/images//{guid}".
        path += "//" + directoryGuid;
        Directory.CreateDirectory(path);
        var extension = "mp3";
        // Path.Combine adds the platform separator. On Windows the result is
        // "c:/images//{guid}\{guid}.mp3".
        path = Path.Combine(path, directoryGuid + "." + extension);

        // The GUID path is new, so Append simply creates the file. ReadWrite sharing lets other
        // readers open it while it is written, and await using closes it when the method ends.
        await using var fs = new FileStream(
            path,
            FileMode.Append,
            FileAccess.Write, FileShare.ReadWrite
        );

        await content.CopyToAsync(fs);

        // Tracing the Windows path: removing "//" gives "c:/images/{guid}\{guid}.mp3", the
        // backslash becomes "/", and "c:/" is replaced. A baseAddress of "files/" gives
        // "files/images/{guid}/{guid}.mp3", so baseAddress needs its own trailing slash.
        return Result.Ok(path.Replace("//", "/").Replace("\\", "/").Replace("c:/", baseAddress));
    }

    /// <summary>
    /// Uses the same folder, file and return-path steps as Download, but with a .jpg name and its
    /// own failure text. The returned value is formed exactly as traced there.
    /// </summary>
    public async Task<Result<string>> DownloadImage(string imageUrl, string baseAddress)
    {
        var httpClient = _httpClientFactory.CreateClient();
        var response = await httpClient.GetAsync(imageUrl);

        // Like Download, this method stops on any non-2xx status before creating a directory, so
        // a failed request leaves nothing on disk.
        if (!response.IsSuccessStatusCode)
        {
            return Result.Fail<string>("Failed to download the image.");
        }

        var content = await response.Content.ReadAsStreamAsync();
        var path = Path.Combine("c:/", "images");
        var directoryGuid = Guid.NewGuid().ToString();
        path += "//" + directoryGuid;
        Directory.CreateDirectory(path);
        path = Path.Combine(path, directoryGuid + ".jpg");

        await using var fs = new FileStream(
            path,
            FileMode.Append,
            FileAccess.Write, FileShare.ReadWrite
        );

        await content.CopyToAsync(fs);

        return Result.Ok<string>(path.Replace("//", "/").Replace("\\", "/").Replace("c:/", baseAddress));
    }


    /// <summary>
    /// The address is joined with one slash. For example, "api/v1" and "users/5" give
    /// "api/v1/users/5", while a baseAddress ending in "/" yields a double slash. Headers go on
    /// this call's own client, so they do not carry over to other calls.
    /// </summary>
    public async Task<Result<T>> Get<T>(string baseAddress,
        string insideAddress, Dictionary<string, string> headers = null, bool camelCase = true)
        where T : class
    {
        var client = _httpClientFactory.CreateClient();
        var address = baseAddress + "/" + insideAddress;

        if (headers != null)
        {
            foreach (var header in headers)
            {
                // DefaultRequestHeaders.Add checks header names. A content header such as
                // Content-Type throws here, and a repeated name adds a second value.
                client.DefaultRequestHeaders.Add(header.Key, header.Value);
            }
        }

        var response = await client.GetAsync(address);
        var responseContent = await response.Content.ReadAsStringAsync();
        if (response.StatusCode == HttpStatusCode.OK)
        {
            T data;
            if (camelCase)
            {
                // With the camelCase policy, a property UserName is matched to the JSON key
                // "userName". Without it, System.Text.Json matches names exactly and
                // case-sensitively, so that key would be left unset.
                JsonSerializerOptions opti = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
                // Malformed JSON throws JsonException out of the method rather than returning a
                // failed Result. A body of "null" yields Result.Ok(null).
                data = System.Text.Json.JsonSerializer.Deserialize<T>(responseContent, opti);
            }
            else
            {
                data = System.Text.Json.JsonSerializer.Deserialize<T>(responseContent);
            }
            return Result.Ok(data);
        }

        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return Result.Fail<T>("یافت نشد");
        }

        // Logged before the Development check, so every non-200, non-404 reply is recorded in all
        // environments.
        _logger.LogError(responseContent);

        if (_hostEnvironment.IsDevelopment())
        {
            return Result.Fail<T>(responseContent);
        }

        return Result.Fail<T>("سرویس در دسترس نیست");
    }

    /// <summary>
    /// Returns the raw response text on 200. On 400 the body is returned as the failure message in
    /// every environment, so callers see the remote validation text even in production.
    /// </summary>
    public async Task<Result<string>> Post<T>(string address, T tmodel, Dictionary<string, string> headers = null)
        where T : class
    {
        var client = _httpClientFactory.CreateClient();
        if (headers != null)
        {
            foreach (var header in headers)
            {
                client.DefaultRequestHeaders.Add(header.Key, header.Value);
            }
        }

        // The Serilize extension is called with its default arguments. Only the
        // baseAddress/insideAddress overload passes a naming flag to it.
        var json = new StringContent(tmodel.Serilize(), Encoding.UTF8, "application/json");

        var response = await client.PostAsync(address ?? "", json);
        var responseContext = await response.Content.ReadAsStringAsync();

        if (response.StatusCode == HttpStatusCode.OK)
        {
            return Result.Ok(responseContext);
        }

        if (response.StatusCode == HttpStatusCode.BadRequest)
        {
            return Result.Fail<string>(responseContext);
        }

        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return Result.Fail<string>("یافت نشد");
        }

        if (_hostEnvironment.IsDevelopment())
        {
            return Result.Fail<string>(responseContext);
        }

        // Outside Development the fixed text is returned. This is the one Post overload where no
        // error is logged.
        return Result.Fail<string>("سرویس در دسترس نیست");
    }

    /// <summary>
    /// On 200 the response body is discarded and a bare success is returned. pascalCase is
    /// forwarded to Serilize, so it only affects how the request body is written.
    /// </summary>
    public async Task<Result> Post<T>(string baseAddress, string insideAddress, T tmodel,
        Dictionary<string, string> headers = null, bool pascalCase = false)
        where T : class
    {
        var client = _httpClientFactory.CreateClient();
        var address = baseAddress + "/" + insideAddress;

        var json = new StringContent(tmodel.Serilize(pascalCase), Encoding.UTF8, "application/json");

        if (headers != null)
        {
            foreach (var header in headers)
            {
                client.DefaultRequestHeaders.Add(header.Key, header.Value);
            }
        }

        var response = await client.PostAsync(address, json);
        var responseContext = await response.Content.ReadAsStringAsync();

        if (response.StatusCode == HttpStatusCode.OK)
        {
            return Result.Ok();
        }

        if (response.StatusCode == HttpStatusCode.BadRequest)
        {
            return Result.Fail(responseContext);
        }

        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return Result.Fail("یافت نشد");
        }

        // Development returns here before the log call, so failures are logged only outside
        // Development.
        if (_hostEnvironment.IsDevelopment())
        {
            return Result.Fail(responseContext);
        }

        _logger.LogError(responseContext);
        return Result.Fail("سرویس در دسترس نیست");
    }

    /// <summary>
    /// ResponseHeadersRead makes SendAsync return once the headers arrive, so the body is streamed
    /// as the caller reads it. The status code is never checked, so an error body comes back as a
    /// stream too. The caller must dispose the returned stream.
    /// </summary>
    public async Task<Stream> PostStream<T>(string baseAddress, string insideAddress, T tmodel,
        Dictionary<string, string> headers = null)
        where T : class
    {
        var client = _httpClientFactory.CreateClient();
        var address = baseAddress + "/" + insideAddress;

        var json = new StringContent(tmodel.Serilize(), Encoding.UTF8, "application/json");

        if (headers != null)
        {
            foreach (var header in headers)
            {
                client.DefaultRequestHeaders.Add(header.Key, header.Value);
            }
        }

        var request = new HttpRequestMessage(HttpMethod.Post, address);
        request.Content = json;

        var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

        return await response.Content.ReadAsStreamAsync();
    }

    /// <summary>
    /// Works like PostStream with at most one header. That header is added only when it is present
    /// and both its key and value are non-empty; otherwise the request goes without it.
    /// </summary>
    public async Task<Stream> PostStreamSingleHeader<T>(string baseAddress, string insideAddress, T tmodel,
        SingleHeader? header = null) where T : class
    {
        var client = _httpClientFactory.CreateClient();
        var address = baseAddress + "/" + insideAddress;

        var json = new StringContent(tmodel.Serilize(), Encoding.UTF8, "application/json");

        if (header != null && !string.IsNullOrEmpty(header.Key) && !string.IsNullOrEmpty(header.Value))
        {
            client.DefaultRequestHeaders.Add(header.Key, header.Value);
        }

        var request = new HttpRequestMessage(HttpMethod.Post, address);
        request.Content = json;

        var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

        return await response.Content.ReadAsStreamAsync();
    }

    /// <summary>
    /// Accepts 200 or 201 as success. camelCase applies only to reading TResponse; the request body
    /// always comes from Serilize with its defaults.
    /// </summary>
    public async Task<Result<TResponse>> Post<T, TResponse>(string baseAddress,
        string insideAddress, T tmodel, Dictionary<string, string> headers = null, bool camelCase = true)
        where T : class
    {
        var client = _httpClientFactory.CreateClient();
        var address = baseAddress + "/" + insideAddress;
        var json = new StringContent(tmodel.Serilize(), Encoding.UTF8, "application/json");


        if (headers != null)
        {
            foreach (var header in headers)
            {
                client.DefaultRequestHeaders.Add(header.Key, header.Value);
            }
        }

        var response = await client.PostAsync(address, json);
        var responseContext = await response.Content.ReadAsStringAsync();

        if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
        {
            TResponse data;
            if (camelCase)
            {
                JsonSerializerOptions opti = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
                data = System.Text.Json.JsonSerializer.Deserialize<TResponse>(responseContext, opti);
            }
            else
            {
                data = System.Text.Json.JsonSerializer.Deserialize<TResponse>(responseContext);
            }
            return Result.Ok(data);
        }

        if (response.StatusCode == HttpStatusCode.BadRequest)
        {
            return Result.Fail<TResponse>(responseContext);
        }

        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return Result.Fail<TResponse>("یافت نشد");
        }

        if (_hostEnvironment.IsDevelopment())
        {
            return Result.Fail<TResponse>(responseContext);
        }

        _logger.LogError(responseContext);
        return Result.Fail<TResponse>("سرویس در دسترس نیست");
    }

    /// <summary>
    /// The body is read only after a non-200 status, since a successful Put returns no data to the
    /// caller.
    /// </summary>
    public async Task<Result> Put<T>(string baseAddress, string insideAddress, T tmodel,
        Dictionary<string, string> headers = null) where T : class
    {
        var client = _httpClientFactory.CreateClient();
        var address = baseAddress + "/" + insideAddress;
        var json = new StringContent(tmodel.Serilize(), Encoding.UTF8, "application/json");
        if (headers != null)
        {
            foreach (var header in headers)
            {
                client.DefaultRequestHeaders.Add(header.Key, header.Value);
            }
        }

        var response = await client.PutAsync(address, json);

        if (response.StatusCode == HttpStatusCode.OK)
        {
            return Result.Ok();
        }

        var responseContext = await response.Content.ReadAsStringAsync();
        if (response.StatusCode == HttpStatusCode.BadRequest)
        {
            return Result.Fail(responseContext);
        }

        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return Result.Fail("یافت نشد");
        }

        if (_hostEnvironment.IsDevelopment())
        {
            return Result.Fail(responseContext);
        }

        _logger.LogError(responseContext);
        return Result.Fail("سرویس در دسترس نیست");
    }

    /// <summary>
    /// A 204 No Content reply is not success here: it falls through to the Development check.
    /// Outside Development it becomes a logged failure.
    /// </summary>
    public async Task<Result> Delete(string baseAddress, string insideAddress,
        Dictionary<string, string> headers = null)
    {
        var client = _httpClientFactory.CreateClient();
        var address = baseAddress + "/" + insideAddress;

        if (headers != null)
        {
            foreach (var header in headers)
            {
                client.DefaultRequestHeaders.Add(header.Key, header.Value);
            }
        }

        var response = await client.DeleteAsync(address);
        var responseContext = await response.Content.ReadAsStringAsync();
        if (response.StatusCode == HttpStatusCode.OK)
        {
            return Result.Ok();
        }

        if (response.StatusCode == HttpStatusCode.BadRequest)
        {
            return Result.Fail(responseContext);
        }

        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return Result.Fail("یافت نشد");
        }

        if (_hostEnvironment.IsDevelopment())
        {
            return Result.Fail(responseContext);
        }

        _logger.LogError(responseContext);
        return Result.Fail("سرویس در دسترس نیست");
    }

    /// <summary>
    /// Like the Get(address) method it returns the raw body on 200, but it also handles 400. It
    /// logs only outside Development.
    /// </summary>
    public async Task<Result<string>> Delete(string address)
    {
        var client = _httpClientFactory.CreateClient();
        var response = await client.DeleteAsync(address ?? "");
        var responseContext = await response.Content.ReadAsStringAsync();

        if (response.StatusCode == HttpStatusCode.OK)
        {
            return Result.Ok(responseContext);
        }

        if (response.StatusCode == HttpStatusCode.BadRequest)
        {
            return Result.Fail<string>(responseContext);
        }

        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return Result.Fail<string>("یافت نشد");
        }

        if (_hostEnvironment.IsDevelopment())
        {
            return Result.Fail<string>(responseContext);
        }

        _logger.LogError(responseContext);
        return Result.Fail<string>("سرویس در دسترس نیست");
    }

    /// <summary>
    /// DeleteAsync cannot carry content, so a DELETE request message is built by hand to send the
    /// serialized model as a JSON body.
    /// </summary>
    public async Task<Result> Delete<T>(string baseAddress, string insideAddress, T tmodel,
        Dictionary<string, string> headers = null) where T : class
    {
        var client = _httpClientFactory.CreateClient();
        var address = baseAddress + "/" + insideAddress;

        if (headers != null)
        {
            foreach (var header in headers)
            {
                client.DefaultRequestHeaders.Add(header.Key, header.Value);
            }
        }

        var json = new StringContent(tmodel.Serilize(), Encoding.UTF8, "application/json");
        var request = new HttpRequestMessage(HttpMethod.Delete, address);
        request.Content = json;

        var response = await client.SendAsync(request);
        var responseContext = await response.Content.ReadAsStringAsync();

        if (response.StatusCode == HttpStatusCode.OK)
        {
            return Result.Ok();
        }

        if (response.StatusCode == HttpStatusCode.BadRequest)
        {
            return Result.Fail(responseContext);
        }

        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return Result.Fail("یافت نشد");
        }

        if (_hostEnvironment.IsDevelopment())
        {
            return Result.Fail(responseContext);
        }

        _logger.LogError(responseContext);
        return Result.Fail("سرویس در دسترس نیست");
    }

    /// <summary>
    /// Same status handling as Get(address), plus JSON reading into T. A null address is handled
    /// the same way as in the untyped Get.
    /// </summary>
    public async Task<Result<T>> Get<T>(string address, bool camelCase = true) where T : class
    {
        var client = _httpClientFactory.CreateClient();
        var responseMessage = await client.GetAsync(address ?? "");
        var responseContent = await responseMessage.Content.ReadAsStringAsync();
        if (responseMessage.StatusCode == HttpStatusCode.OK)
        {
            T data;
            if (camelCase)
            {
                JsonSerializerOptions opti = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
                data = System.Text.Json.JsonSerializer.Deserialize<T>(responseContent, opti);
            }
            else
            {
                data = System.Text.Json.JsonSerializer.Deserialize<T>(responseContent);
            }
            return Result.Ok(data);
        }

        if (responseMessage.StatusCode == HttpStatusCode.NotFound)
        {
            return Result.Fail<T>("یافت نشد");
        }

        _logger.LogError(responseContent);
        if (_hostEnvironment.IsDevelopment())
        {
            return Result.Fail<T>(responseContent);
        }

        return Result.Fail<T>("سرویس در دسترس نیست");
    }

    /// <summary>
    /// Sends the file at filePath as one multipart part named fileKey, plus one text part per entry
    /// in values. Unlike PostFileInBase64, values is not null-checked, so a null dictionary throws.
    /// Success is 200 or 201.
    /// </summary>
    public async Task<Result<TResponse>> PostFile<TResponse>(string baseAddress, string insideAddress,
        string filePath, string fileKey, Dictionary<string, string> values, bool camelCase = true)
    {
        var client = _httpClientFactory.CreateClient();
        var address = baseAddress + "/" + insideAddress;

        // The lowercased extension is not used afterwards. fileName is the name sent in the
        // multipart part.
        string extension = filePath.Substring(1 + filePath.LastIndexOf(".", StringComparison.Ordinal)).ToLower();
        var fileName = Path.GetFileName(filePath);
        // await using keeps the file open until the method ends, which is after PostAsync has
        // finished reading it into the request.
        await using var stream = File.OpenRead(filePath);

        var mpfdContent = new MultipartFormDataContent
        {
            {
                new StreamContent(stream),
                fileKey,
                fileName ?? ""
            }
        };
        foreach (var item in values)
        {
            mpfdContent.Add(new StringContent(item.Value), item.Key);
        }

        var response = await client.PostAsync(address, mpfdContent);
        var responseContext = await response.Content.ReadAsStringAsync();
        if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
        {
            TResponse data;
            if (camelCase)
            {
                JsonSerializerOptions opti = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
                data = System.Text.Json.JsonSerializer.Deserialize<TResponse>(responseContext, opti);
            }
            else
            {
                data = System.Text.Json.JsonSerializer.Deserialize<TResponse>(responseContext);
            }
            return Result.Ok(data);
        }

        if (response.StatusCode == HttpStatusCode.BadRequest)
        {
            return Result.Fail<TResponse>(responseContext);
        }

        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return Result.Fail<TResponse>("یافت نشد");
        }

        if (_hostEnvironment.IsDevelopment())
        {
            return Result.Fail<TResponse>(responseContext);
        }

        _logger.LogError(responseContext);
        return Result.Fail<TResponse>("سرویس در دسترس نیست");
    }

    public async Task<Result<TResponse>> PostFileInBase64<TResponse>(string baseAddress, string insideAddress,
        string fileBase64, string fileKey, Dictionary<string, string> values = null, bool camelCase = true)
    {
        var client = _httpClientFactory.CreateClient();

        var address = baseAddress + "/" + insideAddress;
        // Convert.FromBase64String throws FormatException on invalid input before any request is
        // sent. The file part is always sent with the file name "name".
        await using var stream = new MemoryStream(Convert.FromBase64String(fileBase64));
        var mpfdContent = new MultipartFormDataContent
        {
            {
                new StreamContent(stream),
                fileKey,
                "name"
            }
        };
        // values is optional here: with null, only the file part is sent.
        if (values != null)
        {
            foreach (var item in values)
            {
                mpfdContent.Add(new StringContent(item.Value), item.Key);
            }
        }

        var response = await client.PostAsync(address, mpfdContent);
        var responseContext = await response.Content.ReadAsStringAsync();
        if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
        {
            TResponse data;
            if (camelCase)
            {
                JsonSerializerOptions opti = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
                data = System.Text.Json.JsonSerializer.Deserialize<TResponse>(responseContext, opti);
            }
            else
            {
                data = System.Text.Json.JsonSerializer.Deserialize<TResponse>(responseContext);
            }
            return Result.Ok(data);
        }

        if (response.StatusCode == HttpStatusCode.BadRequest)
        {
            return Result.Fail<TResponse>(responseContext);
        }

        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return Result.Fail<TResponse>("یافت نشد");
        }

        if (_hostEnvironment.IsDevelopment())
        {
            return Result.Fail<TResponse>(responseContext);
        }

        _logger.LogError(responseContext);
        return Result.Fail<TResponse>("سرویس در دسترس نیست");
    }

    /// <summary>
    /// Sends only the decoded file part, with no extra fields. On 200 or 201 it returns the raw
    /// response text instead of deserializing it.
    /// </summary>
    public async Task<Result<string>> PostFileInBase64(string baseAddress, string insideAddress,
        string fileBase64, string fileKey)
    {
        var client = _httpClientFactory.CreateClient();
        var address = baseAddress + "/" + insideAddress;

        await using var stream = new MemoryStream(Convert.FromBase64String(fileBase64));

        var mpfdContent = new MultipartFormDataContent
        {
            {
                new StreamContent(stream),
                fileKey,
                "name"
            }
        };

        var response = await client.PostAsync(address, mpfdContent);
        var responseContext = await response.Content.ReadAsStringAsync();
        if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
        {
            return Result.Ok(responseContext);
        }

        if (response.StatusCode == HttpStatusCode.BadRequest)
        {
            return Result.Fail<string>(responseContext);
        }

        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return Result.Fail<string>("یافت نشد");
        }

        if (_hostEnvironment.IsDevelopment())
        {
            return Result.Fail<string>(responseContext);
        }

        _logger.LogError(responseContext);
        return Result.Fail<string>("سرویس در دسترس نیست");
    }

    /// <summary>
    /// Creates and disposes its own HttpClient instead of using the factory, and posts a form the
    /// caller has already built. Any 2xx counts as success. On any other status the body is
    /// returned as the failure, with no logging and no Development check.
    /// </summary>
    public async Task<Result<T>> PostFile<T>(string url, MultipartFormDataContent content, bool camelCase = true)
    {
        using (var client = new HttpClient())
        {
            // Raises the limit from HttpClient's default of 100 seconds to 5 minutes. A call that
            // runs longer throws TaskCanceledException rather than returning a Result.
            client.Timeout = new TimeSpan(hours: 0, minutes: 5, seconds: 0);
            // The using block disposes the response after its body has been read as text.
            using (var message = await client.PostAsync(url, content))
            {
                var response = await message.Content.ReadAsStringAsync();
                if (message.IsSuccessStatusCode)
                {
                    T data;
                    if (camelCase)
                    {
                        JsonSerializerOptions opti = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
                        data = System.Text.Json.JsonSerializer.Deserialize<T>(response, opti);
                    }
                    else
                    {
                        data = System.Text.Json.JsonSerializer.Deserialize<T>(response);
                    }
                    return Result.Ok(data);
                }
                else
                {
                    return Result.Fail<T>(response);
                }
            }
        }
    }
}
