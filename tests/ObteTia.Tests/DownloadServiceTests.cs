/*
 * Runs the download service end to end against StubHost. Each test builds the storage settings and
 * document list the host will serve, and signs in for a token where it needs one. StartAndTick
 * then writes RAppConfig.json, calls OnStart, the timer handler and OnStop by reflection, and puts
 * the config back. Results are checked two ways: the bytes written into a fresh temporary folder,
 * and the pending count the host reports through its storage-settings endpoint. The class is in
 * the SignServiceStub xUnit collection, so it does not run in parallel with the other classes in
 * that collection while the machine-wide config file is replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Newtonsoft.Json.Linq;
using RAppDownloadDocumentsService;
using Xunit;

namespace ObteTia.Tests
{
    /// <summary>
    /// Drives the download service itself: OnStart, then the handler its timer raises, against
    /// the stand-in, with an RAppConfig.json written for the test (what was there is put back).
    /// </summary>
    [Collection("SignServiceStub")]
    public class DownloadServiceTests
    {
        /// <summary>
        /// Document builds each envelope code from the first four characters of its id, so
        /// EnvelopeA gives "ENV-6b29".
        /// </summary>
        private const string EnvelopeA = "6b29fc40-ca47-4e6b-8c1a-3e2f1d0a9b11";
        private const string EnvelopeB = "0f8fad5b-d9cb-469f-a165-70867728950e";
        /// <summary>
        /// This is the file the service reads in OnStart, so it has to hold the test's token before
        /// OnStart is called.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RAppConfig.json");

        /// <summary>
        /// These are the bytes the host serves under each file key. AssertAllSaved compares the
        /// saved files with them byte for byte, so any change to the content fails the test.
        /// </summary>
        private static readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>
        {
            { "a.pdf", new byte[] { 37, 80, 68, 70, 0, 1, 2, 255 } },
            { "a-t.pdf", new byte[] { 37, 80, 68, 70, 9, 8, 7 } },
            { "b.pdf", new byte[] { 37, 80, 68, 70, 42 } }
        };

        /// <summary>
        /// The host lists three documents across two envelopes. With extraFileName, a fourth
        /// document under a fresh envelope id carries that name and b.pdf's bytes.
        /// </summary>
        private static string Documents(string extraFileName = null)
        {
            var documents = new JArray(
                Document(EnvelopeA, "Contract-A.pdf", "Final Signed Document", "a.pdf"),
                Document(EnvelopeA, "Contract-A-Transparency.pdf", "Transparency Document", "a-t.pdf"),
                Document(EnvelopeB, "Contract-B-Attachment.pdf", "Signer Attachments", "b.pdf"));
            if (extraFileName != null)
            {
                documents.Add(Document(Guid.NewGuid().ToString(), extraFileName, "Final Signed Document", "b.pdf"));
            }
            return documents.ToString();
        }

        private static JObject Document(string envelopeId, string fileName, string fileType, string file)
        {
            return new JObject { ["Email"] = StubHost.Email, ["EnvelopeId"] = envelopeId, ["EnvelopeCode"] = "ENV-" + envelopeId.Substring(0, 4), ["FileName"] = fileName, ["FileType"] = fileType, ["File"] = file };
        }

        /// <summary>
        /// Builds settings keyed by the user's email, with one storage option pointing at folder.
        /// Frequency defaults to 6, and the monthly test passes 720.
        /// </summary>
        private static string Storage(string storageType, string folder, int frequency = 6)
        {
            var option = new JObject { ["StorageSettingId"] = 7, ["StorageType"] = storageType, ["StoragePath"] = folder };
            var settings = new JObject { ["StorageSettingId"] = 7, ["EnableDownload"] = true, ["Frequency"] = frequency, ["StorageOptions"] = new JArray(option) };
            return new JObject { [StubHost.Email] = settings }.ToString();
        }

        /// <summary>
        /// Starts the service with the given token in RAppConfig.json and raises one tick.
        /// </summary>
        private static void StartAndTick(string token)
        {
            // The existing text is kept so the finally block can restore it, or delete the file if
            // there was none before.
            string saved = File.Exists(ConfigPath) ? File.ReadAllText(ConfigPath) : null;
            File.WriteAllText(ConfigPath, new JObject { ["Server"] = 0, ["UserToken"] = token, ["UserEmailAddress"] = StubHost.Email }.ToString());
            var service = new RApp();
            try
            {
                // OnStart, OnElapsedTime and OnStop are non-public, so they are reached by
                // reflection. OnStart must run first because it reads the config written just
                // above.
                typeof(RApp).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { new string[0] });
                // The timer handler is called directly with a null sender and null args, so
                // exactly one tick runs without waiting for the timer.
                typeof(RApp).GetMethod("OnElapsedTime", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { null, null });
                typeof(RApp).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, null);
            }
            finally
            {
                if (saved == null)
                {
                    File.Delete(ConfigPath);
                }
                else
                {
                    File.WriteAllText(ConfigPath, saved);
                }
            }
        }

        /// <summary>
        /// The number of the user's documents the stand-in still counts as not reported.
        /// </summary>
        private static int Pending(StubHost host, string token)
        {
            // The count is read from the host with the given token. It falls from 3 to 0 only when
            // the service has reported each document.
            using (var client = new WebClient())
            {
                client.Headers["AuthToken"] = token;
                var settings = JObject.Parse(client.DownloadString(host.Stub.BaseUrl + "api/V1/Storage/RAppGetUserStorageSettings/" + StubHost.Email + "/True"));
                return (int)settings["RSignDownloadDocumentsCount"];
            }
        }

        /// <summary>
        /// Each call gives a new, not yet created folder ending in Signed. The escape test looks
        /// one level above it for a stray file.
        /// </summary>
        private static string NewFolder() => Path.Combine(Path.GetTempPath(), "ObteTiaTests", Guid.NewGuid().ToString("N"), "Signed");

        private static void AssertAllSaved(string folder)
        {
            Assert.Equal(Files["a.pdf"], File.ReadAllBytes(Path.Combine(folder, "Contract-A.pdf")));
            Assert.Equal(Files["a-t.pdf"], File.ReadAllBytes(Path.Combine(folder, "Contract-A-Transparency.pdf")));
            Assert.Equal(Files["b.pdf"], File.ReadAllBytes(Path.Combine(folder, "Contract-B-Attachment.pdf")));
        }

        /// <summary>
        /// The test runs once per storage type. Both types must save all three files and bring the
        /// pending count from 3 to 0.
        /// </summary>
        [Theory]
        [InlineData("Local")]
        [InlineData("Shared")]
        public void A_tick_saves_every_document_and_reports_them(string storageType)
        {
            string folder = NewFolder();
            using (var host = new StubHost(Storage(storageType, folder), Documents(), Files))
            {
                string token = host.SignIn();
                Assert.Equal(3, Pending(host, token));
                StartAndTick(token);
                AssertAllSaved(folder);
                Assert.Equal(0, Pending(host, token));
            }
        }

        [Fact]
        public void A_token_the_server_did_not_issue_downloads_nothing()
        {
            string folder = NewFolder();
            using (var host = new StubHost(Storage("Local", folder), Documents(), Files))
            {
                StartAndTick("not-issued");
                // The folder may never be created when nothing is downloaded, so a missing folder
                // counts as empty.
                Assert.False(Directory.Exists(folder) && Directory.EnumerateFiles(folder).Any());
                // Signing in only after the tick gives a valid token that confirms none of the
                // three documents was reported.
                Assert.Equal(3, Pending(host, host.SignIn()));
            }
        }

        [Fact]
        public void A_file_name_leading_out_of_the_folder_is_not_written()
        {
            string folder = NewFolder();
            // The extra document's name "../escape.pdf" would resolve into the parent of folder if
            // it were joined as is.
            using (var host = new StubHost(Storage("Local", folder), Documents("../escape.pdf"), Files))
            {
                StartAndTick(host.SignIn());
                AssertAllSaved(folder);
                Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(folder), "escape.pdf")));
                // Only the three expected files end up in folder, so the extra document is not
                // saved under another name there either.
                Assert.Equal(3, Directory.EnumerateFiles(folder).Count());
            }
        }

        [Fact]
        public void Monthly_frequency_downloads_only_on_the_first_UTC_day()
        {
            string folder = NewFolder();
            using (var host = new StubHost(Storage("Local", folder, 720), Documents(), Files))
            {
                string token = host.SignIn();
                StartAndTick(token);
                // The outcome depends on the UTC day at run time. Day 1 expects everything saved
                // and reported, and any other day expects nothing saved and all 3 documents still
                // pending.
                if (DateTime.UtcNow.Day == 1)
                {
                    AssertAllSaved(folder);
                    Assert.Equal(0, Pending(host, token));
                }
                else
                {
                    Assert.Empty(Directory.EnumerateFiles(folder));
                    Assert.Equal(3, Pending(host, token));
                }
            }
        }
    }
}
