/*
 * Empty base class that permissions types derive from.
 */
namespace Jalvavik.Api.Auth.Identity.Abstract;

public abstract class BaseApiPermissions;
