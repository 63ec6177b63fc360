/*
 * Runs a small web app whose routes throw or return 401, 403 and 418, so each passes through the
 * error handler's exception handler and status code pages. The teapot factory, registered after
 * the pipeline is built, supplies the 418 message.
 */
using ErrorHandler.Abstractions;
using ErrorHandler.AspNet;
using ErrorHandler.AspNet.Extents;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddErrorHandlerNuget();

var app = builder.Build();
app.UseExceptionHandler();
app.UseErrorHandlerStatusCodePages();
app.RegisterErrorHandlerFactory<TeapotErrorDataFactory>();

// The string return type gives the lambda a typed result, but it never returns because it always
// throws.
app.MapGet("/throw", string () => throw new InvalidOperationException("Something went wrong"));
app.MapGet("/401", () => Results.StatusCode(401));
app.MapGet("/403", () => Results.StatusCode(403));
app.MapGet("/418", () => Results.StatusCode(418));

app.Run();

/// <summary>
/// Answers 418 with its own message; null for every other status, so the default answers those.
/// </summary>
internal class TeapotErrorDataFactory : ICustomErrorDataFactory
{
    public ErrorData? GetErrorData(HttpContext? httpContext)
    {
        return httpContext?.Response.StatusCode == 418 ? new ErrorData { Message = "I'm a teapot" } : null;
    }
}
