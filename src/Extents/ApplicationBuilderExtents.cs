/*
 * Installs status code pages that write bodiless error responses as JSON, using one process-wide
 * DefaultErrorDataFactory. Custom factories are added to that shared factory.
 * RegisterErrorHandlerFactory runs the setup first, so the static factory exists before anything
 * is registered.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ErrorHandler.AspNet.Extents;

public static class ApplicationBuilderExtents
{
    private const string StatusCodePagesKey = "ErrorHandler.StatusCodePages";

    private static DefaultErrorDataFactory? _defaultErrorDataFactory;

    public static IApplicationBuilder UseErrorHandlerStatusCodePages(this IApplicationBuilder app)
    {
        // The factory is static and shared by every builder in the process; each builder installs
        // the status code pages once.
        if (app.Properties.ContainsKey(StatusCodePagesKey))
        {
            return app;
        }

        // This flag in the builder's Properties makes repeat calls return early, including the
        // call made from RegisterErrorHandlerFactory.
        app.Properties[StatusCodePagesKey] = true;
        _defaultErrorDataFactory ??= new DefaultErrorDataFactory();
        app.UseStatusCodePages(async statusCodeContext =>
        {
            var httpContext = statusCodeContext.HttpContext;
            httpContext.Response.ContentType = "application/json";
            var data = _defaultErrorDataFactory.GetErrorData(httpContext);
            await httpContext.Response.WriteAsJsonAsync(data);
        });

        return app;
    }

    public static IApplicationBuilder RegisterErrorHandlerFactory<T>(this IApplicationBuilder app)
        where T : class, ICustomErrorDataFactory, new()
    {
        UseErrorHandlerStatusCodePages(app);
        // This is non-null because the call above creates the factory on first use.
        _defaultErrorDataFactory!.RegisterFactory<T>();
        return app;
    }
}
