/*
 * This is a source of ErrorData. Returning null defers to later factories or the fallback.
 */
using ErrorHandler.Abstractions;
using Microsoft.AspNetCore.Http;

namespace ErrorHandler.AspNet;

public interface ICustomErrorDataFactory
{
    ErrorData? GetErrorData(HttpContext? httpContext);
}
