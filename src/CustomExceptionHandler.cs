using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using ErrorHandler.Abstractions;
namespace ErrorHandler.AspNet;

/// <summary>
/// Registered handler that reports every exception as JSON error data.
/// </summary>
public class CustomExceptionHandler : IExceptionHandler {
    public ValueTask<bool> TryHandleAsync(
        HttpContext httpContext,
        Exception exception,
        CancellationToken cancellationToken
    ) {
        httpContext.Response.WriteAsJsonAsync(
            new ErrorData(exception)
        );
        // Returning true marks the exception as handled, so later exception handlers are skipped.
        return ValueTask.FromResult(true);
    }
}
