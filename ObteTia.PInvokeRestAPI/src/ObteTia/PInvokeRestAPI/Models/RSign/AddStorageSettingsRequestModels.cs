/*
 * Storage-settings model: one StorageSettings record per user with download switches and a
 * frequency, holding a list of StorageOptions that each give a storage type and path, plus the
 * request body that pairs an email with those settings.
 */
using System;
using System.Collections.Generic;

namespace ObteTia.PInvokeRestAPI.Models.RSign
{

    public class StorageSettings
    {
        public int StorageSettingId { get; set; }
        public Guid UserId { get; set; }
        public bool EnableDownload { get; set; }
        /// <summary>
        /// Hours between runs as RApp reads them: 6, 12, 24, 168, or 720 for monthly.
        /// </summary>
        public int Frequency { get; set; }
        public bool IsFinalContract { get; set; }
        public bool IsTransparency { get; set; }
        public bool IsSignerAttachment { get; set; }

        public List<StorageOptions> StorageOptions { get; set; }

    }
    public class StorageOptions
    {
        public int StorageSettingId { get; set; }
        public string StorageType { get; set; }

        public string StoragePath { get; set; }
    }

    /// <summary>
    /// Body of the storage settings saves: whose settings, and the settings to keep for them.
    /// </summary>
    public class UserStorageSettingsRequest
    {
        public string EmailAddress { get; set; }
        public StorageSettings StorageSettings { get; set; }
    }
}
