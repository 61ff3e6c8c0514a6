/*
 * Adds MVC controllers and registers the assembly holding TController as an application part.
 * Every controller in that assembly then becomes discoverable, not only TController.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace Jalvavik.Api.Core.Dependency;

public static class ControllerRegistrationExtension
{
    public static IServiceCollection RegisterController<TController>(this IServiceCollection services) where TController : ControllerBase
    {
        services.AddControllers().AddApplicationPart(typeof(TController).Assembly);
        return services;
    }
}
