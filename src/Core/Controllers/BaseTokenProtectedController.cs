/*
 * Controller base that resolves TMetaData from the request's services on each access; it throws if
 * that type isn't registered.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace Jalvavik.Api.Core.Controllers;

public abstract class BaseTokenProtectedController<TMetaData> : ControllerBase where TMetaData : notnull
{
    protected TMetaData RequestMetaData => HttpContext.RequestServices.GetRequiredService<TMetaData>();
}
