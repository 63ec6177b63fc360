/*
 * Builds the JSON body for status code responses. Each registered factory is asked in the set's
 * enumeration order, and the first non-null result wins. Otherwise a fallback is built from the
 * response status code, with Gere set for 401 and 403.
 */
using ErrorHandler.Abstractions;
using Microsoft.AspNetCore.Http;

namespace ErrorHandler.AspNet;

public class DefaultErrorDataFactory : ICustomErrorDataFactory
{
    private readonly HashSet<ICustomErrorDataFactory> _factories = [];

    public void RegisterFactory<T>() where T : ICustomErrorDataFactory, new()
    {
        // This skips DefaultErrorDataFactory and its subclasses, so the fallback is never
        // registered inside itself.
        if (!typeof(T).IsAssignableTo(typeof(DefaultErrorDataFactory)))
        {
            _factories.Add(new T());
        }
    }

    public ErrorData? GetErrorData(HttpContext? httpContext)
    {
        ErrorData? data = OtherFactoriesGetErrorData(httpContext);
        if (data is not null)
        {
            return data;
        }

        // For example, a 404 with no factory result gives the Message "Status Code Page: 404".
        data = new ErrorData
        {
            Message = $"Status Code Page: {httpContext!.Response.StatusCode}",
        };

        if (httpContext.Response.StatusCode is StatusCodes.Status401Unauthorized or StatusCodes.Status403Forbidden)
        {
            data.Gere = true;
        }

        return data;
    }

    private ErrorData? OtherFactoriesGetErrorData(HttpContext? httpContext)
    {
        // OfType drops null results. FirstOrDefault stops enumerating there, so factories after
        // the first match are not called.
        return _factories.Select(factory => factory.GetErrorData(httpContext)).OfType<ErrorData>().FirstOrDefault();
    }
}
