/*
 * Empty base class for auth configurators, tying each one to a permissions type.
 */
namespace Jalvavik.Api.Auth.Identity.Abstract;

public abstract class BaseApiAuthConfigurator<TPermissions> where TPermissions : BaseApiPermissions;
