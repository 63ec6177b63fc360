/*
 * Treats every unhandled exception as handled: it writes an ErrorData built from the exception as
 * JSON and returns true.
 */
using ErrorHandler.Abstractions;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;

namespace ErrorHandler.AspNet;

public class DefaultExceptionHandler : IExceptionHandler
{
    public async ValueTask<bool> TryHandleAsync(HttpContext httpContext, Exception exception,
        CancellationToken cancellationToken)
    {
        await httpContext.Response.WriteAsJsonAsync(new ErrorData(exception), cancellationToken);
        return true;
    }
}
