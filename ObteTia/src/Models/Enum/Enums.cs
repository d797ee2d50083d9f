/*
 * Enumerations shared across the app, all taking default sequential values from zero unless a
 * value is set.
 */
namespace ObteTia.Models.Enum
{
    public enum LogLevels
    {
        /// <summary>
        /// Order matters: Logger compares levels with &lt;=, so each later member is more severe.
        /// </summary>
        DEBUG,
        TRACE,
        WARNING,
        ERROR
    }

    public enum ServerType
    {
        Production = 0,
        Staging
    }

    public enum PrintAction
    {
        /// <summary>
        /// Positions 0 to 4 line up with the integer codes in Constants.PrintActions.
        /// </summary>
        SendToNewEnvelope,
        SendToExistingEnvelope,
        SendToNewTemplate,
        SendToOneClick,
        SendToDraftEnvelope
    }

    public enum PrintJobType
    {
        Sign,
        Send
    }

    public enum PrintJobStatus
    {
        New,
        InProgress,
        Success,
        Cancelled,
        Failed
    }

    public enum LogSaveOption
    {
        Today,
        LastWeek,
        LastMonth
    }

    public enum RecipientType
    {
        /// <summary>
        /// These are separate from the Constants.RecipientTypes GUIDs and RecipientName strings,
        /// which use their own values.
        /// </summary>
        Signer,
        CC,
        Prefill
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

namespace ObteTia.Models
{
    public enum KnownFolder
        {
            Documents,
            Downloads
        }
}
