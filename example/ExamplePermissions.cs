/*
 * Empty permissions type that fills the type parameter of the auth configurator and the
 * registration call.
 */
using Jalvavik.Api.Auth.Identity.Abstract;

namespace Example;

public class ExamplePermissions : BaseApiPermissions;
