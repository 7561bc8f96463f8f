/*
 * Drives the container's IContextHttpClient against a real in-process server that is started once
 * for the whole class, and asserts on the Result each call returns. The server echoes the method,
 * the X-Test header and the body, with form files and fields flattened to text, so assertions see
 * what the client sent. Success tests cover each verb overload, multipart and base64 uploads,
 * stream posts and saved downloads. Failure tests pin the Message each method gives in Production
 * and in Development.
 */
using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SharedKernel.Common.Extenstions;
using SharedKernel.Common.Interfaces;
using SharedKernel.Common.Objects;
using SharedKernel.Common.Utilities;

namespace SharedKernel.Tests;

/// <summary>
/// JSON shape the echo endpoints write; the web serializer names its properties in camelCase, and
/// the raw-string assertions rely on that.
/// </summary>
public class Echo
{
    public string Method { get; set; }
    public string Header { get; set; }
    public string Body { get; set; }
}

/// <summary>
/// A local HTTP server on 127.0.0.1: /echo answers 200 with what it was sent, /created 201,
/// /status/{code} that status with the text "server says {code}".
/// </summary>
public sealed class LocalServer : IAsyncLifetime
{
    private WebApplication _app;

    public string BaseAddress { get; private set; }

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateBuilder();
        // Port 0 lets the OS pick a free port, so the real address is only known after StartAsync
        // and is read from Urls afterwards.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Logging.ClearProviders();
        _app = builder.Build();
        _app.Map("/echo", EchoAsync);
        // The 201 status is set before the echo writes, so the body matches /echo and tests can
        // check that a non-200 success code still counts as success.
        _app.Map("/created", async context => { context.Response.StatusCode = 201; await EchoAsync(context); });
        _app.Map("/status/{code:int}", (int code) => Results.Text("server says " + code, statusCode: code));
        _app.MapGet("/file", () => Results.Bytes(Encoding.UTF8.GetBytes("file-bytes")));
        await _app.StartAsync();
        BaseAddress = _app.Urls.First();
    }

    private static async Task EchoAsync(HttpContext context)
    {
        var request = context.Request;
        // Multipart bodies flatten to files as name=filename:content, then fields as key=value,
        // joined by ';', e.g. "upload=x.txt:from-disk;field=value" for one file and one field.
        var body = request.HasFormContentType
            ? string.Join(";", request.Form.Files.Select(f => $"{f.Name}={f.FileName}:{new StreamReader(f.OpenReadStream()).ReadToEnd()}")
                .Concat(request.Form.Select(f => $"{f.Key}={f.Value}")))
            : await new StreamReader(request.Body).ReadToEndAsync();
        // Header is null when X-Test was not sent, which is why the /created result carries
        // "header":null.
        await context.Response.WriteAsJsonAsync(new Echo { Method = request.Method, Header = request.Headers["X-Test"], Body = body });
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();
}

/// <summary>
/// IClassFixture gives every test here the same LocalServer, started before the first test and
/// disposed after the last.
/// </summary>
public class ContextHttpClientTests(LocalServer server) : IClassFixture<LocalServer>
{
    private readonly string _base = server.BaseAddress;
    private readonly Dictionary<string, string> _headers = new() { ["X-Test"] = "header-value" };

    /// <summary>
    /// Each call builds a separate host in the named environment; this builder is never passed to
    /// TestHost.Build, so no database is created and the name only fills the connection string.
    /// </summary>
    private static IContextHttpClient Client(string environment) =>
        TestHost.Builder("sharedkernel_unused", environment: environment).Build().Services.CreateScope().ServiceProvider.GetRequiredService<IContextHttpClient>();

    private static string Read(Stream stream) => new StreamReader(stream).ReadToEnd();

    [Fact]
    public async Task SuccessfulAnswersCarryTheData()
    {
        var client = Client("Production");
        var model = new Echo { Method = "sent" };

        Assert.Contains("\"method\":\"GET\"", Assert.IsType<Result<string>>(await client.Get(_base + "/echo")).Data);
        Assert.Equal("GET", (await client.Get<Echo>(_base + "/echo")).Data.Method);
        Assert.Equal("header-value", (await client.Get<Echo>(_base, "echo", _headers)).Data.Header);
        // Post returns the body as text, and deserializing it shows that the server received the
        // model as camelCase JSON.
        Assert.StartsWith("{\"method\":\"sent\"", (await client.Post(_base + "/echo", model, _headers)).Data.Deserialize<Echo>().Body);
        Assert.True((await client.Post(_base, "echo", model, _headers, pascalCase: true)).Success);
        // A 201 reply still succeeds, and the echoed body shows the model serialized with its null
        // properties kept.
        Assert.Equal("{\"method\":\"sent\",\"header\":null,\"body\":null}", (await client.Post<Echo, Echo>(_base, "created", model)).Data.Body);
        Assert.True((await client.Put(_base, "echo", model, _headers)).Success);
        Assert.True((await client.Delete(_base, "echo", _headers)).Success);
        Assert.True((await client.Delete(_base, "echo", model, _headers)).Success);
        Assert.Contains("DELETE", (await client.Delete(_base + "/echo")).Data);
        Assert.Contains("header-value", Read(await client.PostStream(_base, "echo", model, _headers)));
        Assert.Contains("header-value", Read(await client.PostStreamSingleHeader(_base, "echo", model, new SingleHeader { Key = "X-Test", Value = "header-value" })));
    }

    [Fact]
    public async Task FilesAreSentAsMultipartAndDownloadsAreSaved()
    {
        var client = Client("Production");
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        await File.WriteAllTextAsync(path, "from-disk");
        var base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes("from-base64"));
        var values = new Dictionary<string, string> { ["field"] = "value" };
        var content = new MultipartFormDataContent { { new StringContent("from-content"), "upload", "content.txt" } };

        // The path overload uploads under the given field name with the file's own name, and it
        // adds the values as form fields.
        Assert.Equal($"upload={Path.GetFileName(path)}:from-disk;field=value", (await client.PostFile<Echo>(_base, "created", path, "upload", values)).Data.Body);
        Assert.Equal("upload=content.txt:from-content", (await client.PostFile<Echo>(_base + "/echo", content)).Data.Body);
        // The base64 overloads decode the text and send it with the file name "name", as the
        // echoed body shows.
        Assert.Equal("upload=name:from-base64;field=value", (await client.PostFileInBase64<Echo>(_base, "echo", base64, "upload", values)).Data.Body);
        Assert.Contains("upload=name:from-base64", (await client.PostFileInBase64(_base, "echo", base64, "upload")).Data);

        // Both downloads store the bytes and return a URL under the given base, ending .mp3 for
        // Download and .jpg for DownloadImage, each under images/ plus two more segments.
        var download = await client.Download(_base + "/file", "http://files.local/");
        var image = await client.DownloadImage(_base + "/file", "http://files.local/");
        Assert.Matches("^http://files.local/images/[^/]+/[^/]+\\.mp3$", download.Data);
        Assert.Matches("^http://files.local/images/[^/]+/[^/]+\\.jpg$", image.Data);
        // The saved file is expected at the returned URL with its base swapped for "c:/", and it
        // should hold the served bytes.
        Assert.Equal("file-bytes", await File.ReadAllTextAsync(image.Data.Replace("http://files.local/", "c:/")));
        Directory.Delete("c:", true);
    }

    [Fact]
    public async Task FailuresOutsideDevelopmentGiveTheTextEachMethodNames()
    {
        var client = Client("Production");
        var model = new Echo();

        // In Production the overloads differ: the (base, path, model) Post and PostFile pass the
        // server text through, Get<T> gives NOT_FOUND for a 404, DownloadImage has its own fixed
        // text, and the rest here give SERVICE_UNAVAILABLE.
        Assert.Equal(ErrorMessages.SERVICE_UNAVAILABLE, (await client.Get(_base + "/status/500")).Message);
        Assert.Equal(ErrorMessages.NOT_FOUND, (await client.Get<Echo>(_base, "status/404")).Message);
        Assert.Equal("server says 400", (await client.Post(_base, "status/400", model)).Message);
        Assert.Equal(ErrorMessages.SERVICE_UNAVAILABLE, (await client.Post(_base + "/status/503", model)).Message);
        Assert.Equal(ErrorMessages.SERVICE_UNAVAILABLE, (await client.Put(_base, "status/409", model)).Message);
        Assert.Equal(ErrorMessages.SERVICE_UNAVAILABLE, (await client.Delete(_base + "/status/502")).Message);
        Assert.Equal("server says 500", (await client.PostFile<Echo>(_base + "/status/500", new MultipartFormDataContent())).Message);
        Assert.Equal("Failed to download the image.", (await client.DownloadImage(_base + "/status/404", "/")).Message);
        Assert.Equal(ErrorMessages.SERVICE_UNAVAILABLE, (await client.Download(_base + "/status/404", "/")).Message);
    }

    [Fact]
    public async Task FailuresInDevelopmentGiveTheServerText()
    {
        // In Development the server's own text comes back as Message, here from Get<T> on a 500
        // and from Delete with a model on a 409; for the Post<Echo, Echo> failure the test checks
        // only Success.
        var client = Client("Development");

        Assert.Equal("server says 500", (await client.Get<Echo>(_base + "/status/500")).Message);
        Assert.Equal("server says 409", (await client.Delete(_base, "status/409", new Echo())).Message);
        Assert.False((await client.Post<Echo, Echo>(_base, "status/500", new Echo())).Success);
    }
}
