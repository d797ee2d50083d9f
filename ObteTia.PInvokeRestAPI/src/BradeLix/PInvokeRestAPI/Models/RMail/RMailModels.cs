/*
 * Data shapes for RMail settings and push-notification events, with no behaviour. They follow the
 * RDocs models in a reduced form. Replies use the same envelope of Status, HttpStatusCode,
 * StatusText, a Message list and a ResultContent, and requests have the same shapes. Here,
 * expiration options carry an int Value with a Description, posted events have no description, and
 * event info has no document or reader fields.
 */
using System.Collections.Generic;
using System.Net;

namespace BradeLix.PInvokeRestAPI.Models.RMail
{
    public class Events
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public bool Selected { get; set; }
    }

    /// <summary>
    /// Value is an int, so it compares directly with ExpirationDays; RMailHelper builds the same
    /// day counts as dictionary keys with labels.
    /// </summary>
    public class ExpirationDaysOptions
    {
        public string Description { get; set; }
        public int Value { get; set; }
    }

    public class Message
    {
        public string Messages { get; set; }

        public string MessageId { get; set; }
    }

    public class ResultContentModel
    {
        public bool Enabled { get; set; }

        public int ExpirationDays { get; set; }

        public string Language { get; set; }

        public List<Events> Events { get; set; }

        public List<ExpirationDaysOptions> ExpirationDaysOptions { get; set; }
    }


    public class APIResponseRMailDefaultUserSettings
    {
        public string Status { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public string StatusText { get; set; }

        public List<Message> Message { get; set; }

        public ResultContentModel ResultContent { get; set; }
    }

    /// <summary>
    /// A posted event carries only Code and Selected; unlike Events, it has no Description.
    /// </summary>
    public class Event
    {
        public string Code { get; set; }
        public bool Selected { get; set; }
    }

    public class Notification
    {
        public bool Enabled { get; set; }
        public int ExpirationDays { get; set; }
        public string Language { get; set; }
        public List<Event> Events { get; set; }
    }

    public class APIRequestPostUserSettingsModel
    {
        public string EmailAddress { get; set; }
        public Notification Notification { get; set; }
    }

    public class APIResponsePostUserSettingsModel
    {
        public string Status { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string StatusText { get; set; }
        public List<Message> Message { get; set; }
        public object ResultContent { get; set; }
    }

    public class APIRequestUserPushNotificationEvents
    {
        public string EmailAddress { get; set; }
        public string InstallationKey { get; set; }
        public List<string> Events { get; set; }
    }

    public class EventInfo
    {
        public string Id { get; set; }
        public string MessageId { get; set; }
        public string Code { get; set; }
        public string Date { get; set; }
        public string Description { get; set; }
        public string ExpirationInfo { get; set; }
        /// <summary>
        /// Written as System.DateTime because this file does not import System.
        /// </summary>
        public System.DateTime ExpirationDate { get; set; }
    }

    public class EventsResultContent
    {
        /// <summary>
        /// EventCount is a separate value, not derived from the length of EventInfo.
        /// </summary>
        public int EventCount { get; set; }
        public List<EventInfo> EventInfo { get; set; }
    }


    public class APIResponseUserPushNotificationEvents
    {
        public string Status { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public string StatusText { get; set; }

        public List<Message> Message { get; set; }

        public EventsResultContent ResultContent { get; set; }
    }
}
