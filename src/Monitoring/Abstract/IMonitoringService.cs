/*
 * Error logging contract, generic over the category type used for the logger.
 */
namespace Jalvavik.Monitoring.Abstract;

public interface IMonitoringService<T>
{
    void LogError(string message);

    void LogException(Exception exception);
}
