/*
 * Integration tests start in-process ASP.NET Core hosts on the test server and check the status
 * and JSON error body of each route. Start builds a host from a services callback and a pipeline
 * callback, then maps a throwing route and a route that answers any integer status. AssertAnswers
 * requests a path and compares the status code, Message and Gere. The status-code-page tests share
 * one static client, so the factories are registered once per process.
 */
using System.Net;
using System.Net.Http.Json;
using ErrorHandler.Abstractions;
using ErrorHandler.AspNet.Extents;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace ErrorHandler.AspNet.Tests;

public class ErrorHandlerTests
{
    // The registered factories are static and shared by every host, so one host registers them.
    // The default factory is registered before the test factory: were it not ignored, it would
    // answer first and hide the test factory's 418.
    private static readonly HttpClient StatusCodePagesClient = Start(_ => { }, app =>
    {
        app.UseErrorHandlerStatusCodePages();
        app.RegisterErrorHandlerFactory<DefaultErrorDataFactory>();
        app.RegisterErrorHandlerFactory<TeapotFactory>();
    });

    [Fact]
    public async Task DefaultExceptionHandlerWritesTheMessage()
    {
        HttpClient client = Start(services => services.AddErrorHandlerNuget(), app => app.UseExceptionHandler());
        // The handler added by AddErrorHandlerNuget is expected to answer 500 with the exception's
        // message and Gere false.
        await AssertAnswers(client, "/throw", HttpStatusCode.InternalServerError, "Boom", false);
    }

    [Fact]
    public async Task CustomExceptionHandlerWritesTheMessage()
    {
        HttpClient client = Start(services =>
        {
            // A custom exception handler with problem details must produce the same answer as the
            // default handler.
            services.AddExceptionHandler<CustomExceptionHandler>();
            services.AddProblemDetails();
        }, app => app.UseExceptionHandler());
        await AssertAnswers(client, "/throw", HttpStatusCode.InternalServerError, "Boom", false);
    }

    [Fact]
    public async Task StatusCodePagesAnswerJsonAndSetGereFor401And403()
    {
        await AssertAnswers(StatusCodePagesClient, "/unknown", HttpStatusCode.NotFound, "Status Code Page: 404", false);
        // Only 401 and 403 are expected to set Gere; 404 keeps it false.
        await AssertAnswers(StatusCodePagesClient, "/401", HttpStatusCode.Unauthorized, "Status Code Page: 401", true);
        await AssertAnswers(StatusCodePagesClient, "/403", HttpStatusCode.Forbidden, "Status Code Page: 403", true);
        // A second host in the same process gets the status code pages too.
        HttpClient secondClient = Start(_ => { }, app => app.UseErrorHandlerStatusCodePages());
        await AssertAnswers(secondClient, "/unknown", HttpStatusCode.NotFound, "Status Code Page: 404", false);
    }

    [Fact]
    public async Task RegisteredFactoryAnswersFirstAndNullFallsBackToTheDefault()
    {
        // For 418 the test factory answers with its own message. For 400 it returns null, and the
        // default text follows.
        await AssertAnswers(StatusCodePagesClient, "/418", (HttpStatusCode)418, "Teapot", false);
        await AssertAnswers(StatusCodePagesClient, "/400", HttpStatusCode.BadRequest, "Status Code Page: 400", false);
    }

    private static HttpClient Start(Action<IServiceCollection> addServices, Action<WebApplication> usePipeline)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        addServices(builder.Services);
        WebApplication app = builder.Build();
        usePipeline(app);
        app.MapGet("/throw", string () => throw new InvalidOperationException("Boom"));
        // The int constraint lets one endpoint return any status, so /418 gives 418. A non-integer
        // path like /unknown matches no route and yields 404.
        app.MapGet("/{status:int}", (int status) => Results.StatusCode(status));
        // Blocks on StartAsync so it can run inside the static field initializer, which cannot
        // await.
        app.StartAsync().GetAwaiter().GetResult();
        return app.GetTestClient();
    }

    private static async Task AssertAnswers(HttpClient client, string path, HttpStatusCode status, string message,
        bool gere)
    {
        HttpResponseMessage response = await client.GetAsync(path);
        // The body is parsed before the status is checked, so a body that is not JSON fails the
        // test here.
        ErrorData? data = await response.Content.ReadFromJsonAsync<ErrorData>();
        Assert.Equal(status, response.StatusCode);
        Assert.Equal(message, data?.Message);
        Assert.Equal(gere, data?.Gere);
    }

    private class TeapotFactory : ICustomErrorDataFactory
    {
        public ErrorData? GetErrorData(HttpContext? httpContext)
        {
            return httpContext?.Response.StatusCode == 418 ? new ErrorData { Message = "Teapot" } : null;
        }
    }
}
