/*
 * Writes every exception it receives to the response as JSON built from ErrorData, whatever the
 * exception's type.
 */
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using ErrorHandler.Abstractions;
namespace ErrorHandler.AspNet;

public class CustomExceptionHandler : IExceptionHandler {
    public async ValueTask<bool> TryHandleAsync(
        HttpContext httpContext,
        Exception exception,
        CancellationToken cancellationToken
    ) {
        await httpContext.Response.WriteAsJsonAsync(
            new ErrorData(exception),
            cancellationToken
        );
        // Returning true marks the exception handled, so handlers registered after this one are
        // not tried.
        return true;
    }
}
