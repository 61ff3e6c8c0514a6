/*
 * Forwards errors to ILogger<T> at Error level. Exceptions are logged together with their message
 * as the log text.
 */
using Microsoft.Extensions.Logging;
using Jalvavik.Monitoring.Abstract;

namespace Jalvavik.Monitoring;

internal class MonitoringService<T> : IMonitoringService<T>
{
    private readonly ILogger<T> _logger;

    public MonitoringService(ILogger<T> logger)
    {
        _logger = logger;
    }

    public void LogError(string message) => _logger.LogError(message);

    public void LogException(Exception exception) => _logger.LogError(exception, exception.Message);
}
