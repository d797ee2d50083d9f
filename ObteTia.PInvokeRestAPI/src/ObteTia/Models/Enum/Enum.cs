/*
 * Log levels and error kinds; APILogger writes messages at or above its own level, DEBUG 0 lowest.
 */
namespace ObteTia.Models.Enum
{
    public enum APILogLevels
    {
        DEBUG = 0,
        TRACE = 1,
        WARNING = 2,
        ERROR = 3
    }

    public enum ErrorType
    {
        Disconnected,
        TimedOut,
        EnvelopeLocked,
        EnvelopeUnavailable,
        EnvelopeAllowanceExceeded,
        InvalidToken,
        Cancelled,
        Unknown
    }
}
