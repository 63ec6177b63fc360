/*
 * Adds DefaultExceptionHandler as an exception handler and registers problem details services,
 * returning the same collection for chaining.
 */
using ErrorHandler.Abstractions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace ErrorHandler.AspNet.Extents;

public static class ServiceCollectionExtents
{
    public static IServiceCollection AddErrorHandlerNuget(this IServiceCollection services)
    {
        services.AddExceptionHandler<DefaultExceptionHandler>();

        services.AddProblemDetails();

        return services;
    }
}
