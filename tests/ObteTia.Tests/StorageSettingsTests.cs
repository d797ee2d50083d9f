/*
 * Checks that storage settings saved through RSignAPIHelper are what GetUserStorageSettings reads
 * back for the signed-in user. Each test signs in through StubHost, tries a save with a token the
 * service never issued and confirms nothing was stored, then saves with the real token and reads
 * the result. A default-folder save is kept only the first time, while a full settings save
 * replaces what is stored.
 */
using System.Collections.Generic;
using System.Linq;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI;
using ObteTia.PInvokeRestAPI.Models.RSign;
using Xunit;

namespace ObteTia.Tests
{
    [Collection("SignServiceStub")]
    public class StorageSettingsTests
    {
        /// <summary>
        /// Each call makes a new helper that logs at DEBUG to the log path inside the host's own
        /// temp folder.
        /// </summary>
        private static RSignAPIHelper Helper(StubHost host) => new RSignAPIHelper(host.LogPath, APILogLevels.DEBUG);

        [Fact]
        public void The_default_folder_saved_at_sign_in_is_what_the_service_reads()
        {
            using (var host = new StubHost())
            {
                string token = host.SignIn();
                Helper(host).SaveDefaultUserStorageSettings(StubHost.Email, "/srv/other", "not-issued");
                // The save with an unknown token must leave nothing behind, so StorageSettings is
                // still null, not an empty record.
                Assert.Null(Helper(host).GetUserStorageSettings(StubHost.Email, token).StorageSettings);

                Helper(host).SaveDefaultUserStorageSettings(StubHost.Email, "/home/jane/DownloadDocuments", token);
                var settings = Helper(host).GetUserStorageSettings(StubHost.Email, token).StorageSettings;
                // The first default save gets an id above zero and records exactly one option, of
                // type Local, with the given path.
                Assert.True(settings.StorageSettingId > 0);
                Assert.Equal("Local", settings.StorageOptions.Single().StorageType);
                Assert.Equal("/home/jane/DownloadDocuments", settings.StorageOptions.Single().StoragePath);

                // A second default save does not replace the first, so the path read back is still
                // the earlier one.
                Helper(host).SaveDefaultUserStorageSettings(StubHost.Email, "/tmp/next-sign-in", token);
                Assert.Equal("/home/jane/DownloadDocuments", Helper(host).GetUserStorageSettings(StubHost.Email, token).StorageSettings.StorageOptions.Single().StoragePath);
            }
        }

        [Fact]
        public void Saved_storage_settings_are_what_the_service_reads()
        {
            using (var host = new StubHost())
            {
                string token = host.SignIn();
                var shared = new StorageSettings
                {
                    EnableDownload = true,
                    Frequency = 12,
                    StorageOptions = new List<StorageOptions> { new StorageOptions { StorageType = "Shared", StoragePath = "/mnt/share/signed" } }
                };
                Helper(host).SaveUserStorageSettings(StubHost.Email, shared, "not-issued");
                // As with the default save, the refused save must leave the stored settings null.
                Assert.Null(Helper(host).GetUserStorageSettings(StubHost.Email, token).StorageSettings);

                Helper(host).SaveUserStorageSettings(StubHost.Email, shared, token);
                var settings = Helper(host).GetUserStorageSettings(StubHost.Email, token).StorageSettings;
                Assert.Equal(12, settings.Frequency);
                Assert.Equal("Shared", settings.StorageOptions.Single().StorageType);
                Assert.Equal("/mnt/share/signed", settings.StorageOptions.Single().StoragePath);

                // The object read back is changed and saved again, and unlike the default-folder
                // save this replaces the stored frequency, 12 becoming 24.
                settings.Frequency = 24;
                Helper(host).SaveUserStorageSettings(StubHost.Email, settings, token);
                Assert.Equal(24, Helper(host).GetUserStorageSettings(StubHost.Email, token).StorageSettings.Frequency);
            }
        }
    }
}
