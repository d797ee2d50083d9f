using System;

namespace ObteTia.PInvokeRestAPI.Models.RSign
{
    /// <summary>
    /// One action item from the signing service, as the per-user notification file stores it.
    /// </summary>
    public class RAppNotificationEvents
    {
        public int EnvelopeEventId { get; set; }
        public string NotificationTypeCode { get; set; }
        public Guid EnvelopeId { get; set; }
        public Guid RecipientId { get; set; }
        public bool IsRead { get; set; }

        /// <summary>
        /// UTC, as the file's readers compare it with DateTime.UtcNow.
        /// </summary>
        public DateTime ExpirationDateInfo { get; set; }
        public string EDisplayCode { get; set; }
    }
}
