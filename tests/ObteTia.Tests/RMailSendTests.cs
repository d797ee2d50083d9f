/*
 * Checks RMailAPIHelper's two-step send against StubHost. Each file is first uploaded with
 * UploadDocument, which answers its DocumentId, and SendToRMail then sends a request that names
 * those ids. Mail fills every option, and the host's RMailMessages shows what was recorded, so the
 * first test compares the fields one by one. Refused sends must leave RMailMessages empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI;
using ObteTia.PInvokeRestAPI.Models.RMail;
using Xunit;

namespace ObteTia.Tests
{
    [Collection("SignServiceStub")]
    public class RMailSendTests
    {
        /// <summary>
        /// Sets two To addresses, the test user in Cc, a one-time download with a 14-day link
        /// expiry and a password. RAppType is passed as 3.
        /// </summary>
        private static RMailSendRequest Mail(params RMailDocument[] documents)
        {
            return new RMailSendRequest
            {
                To = new List<string> { "bob@example.com", "carol@example.com" },
                Cc = new List<string> { StubHost.Email },
                Subject = "Contract",
                Body = "<p>Please read</p>",
                RAppType = 3,
                FileShare = new RMailFileShareSetting { OneTimeDownload = true, CmbLinkExpiryDaysItem = 14 },
                Password = "pw",
                Documents = documents.ToList()
            };
        }

        [Fact]
        public void Uploading_two_files_and_sending_records_the_message_with_both_documents_and_its_options()
        {
            using (var host = new StubHost())
            {
                var helper = new RMailAPIHelper(host.LogPath, APILogLevels.DEBUG);
                string token = host.SignIn();
                // The id answered by the upload is what ties this document to the message.
                var first = new RMailDocument { FileName = "a.pdf", DocumentId = helper.UploadDocument(token, "a.pdf", Encoding.UTF8.GetBytes("A")) };
                var second = new RMailDocument { FileName = "b.pdf", DocumentId = helper.UploadDocument(token, "b.pdf", Encoding.UTF8.GetBytes("B")) };

                var response = helper.SendToRMail(token, Mail(first, second));

                Assert.Equal(200, response.StatusCode);
                var message = host.Stub.RMailMessages.Single();
                Assert.Equal(response.ResultContent.MessageId, (string)message["Id"]);
                // Documents are recorded in the order they were given.
                Assert.Equal(new[] { first.DocumentId, second.DocumentId }, message["Documents"].Select(d => (string)d["DocumentId"]));
                Assert.Equal(new[] { "bob@example.com", "carol@example.com" }, message["To"].Select(t => (string)t));
                Assert.Equal(StubHost.Email, (string)message["Cc"][0]);
                Assert.Equal(14, (int)message["FileShare"]["CmbLinkExpiryDaysItem"]);
                Assert.True((bool)message["FileShare"]["OneTimeDownload"]);
                Assert.Equal("pw", (string)message["Password"]);
            }
        }

        [Fact]
        public void SendToRMail_refuses_a_document_never_uploaded_an_invalid_recipient_and_an_unknown_token()
        {
            using (var host = new StubHost())
            {
                var helper = new RMailAPIHelper(host.LogPath, APILogLevels.DEBUG);
                string token = host.SignIn();
                var uploaded = new RMailDocument { FileName = "a.pdf", DocumentId = helper.UploadDocument(token, "a.pdf", Encoding.UTF8.GetBytes("A")) };

                // A send that names an id never uploaded is refused with 400 and a message, even
                // though its other document was uploaded.
                var missing = helper.SendToRMail(token, Mail(uploaded, new RMailDocument { FileName = "b.pdf", DocumentId = "never-uploaded" }));
                Assert.Equal(400, missing.StatusCode);
                Assert.False(string.IsNullOrEmpty(missing.Message));

                var invalid = Mail(uploaded);
                // One malformed recipient is enough for a 400.
                invalid.To.Add("not-an-address");
                Assert.Equal(400, helper.SendToRMail(token, invalid).StatusCode);

                Assert.Equal(401, helper.SendToRMail("not-issued", Mail(uploaded)).StatusCode);
                // None of the three refused sends was recorded.
                Assert.Empty(host.Stub.RMailMessages);
            }
        }
    }
}
