/*
 * Drives RDocsAPIHelper.SendDocument against StubHost in its "send" and "create" modes. Document
 * builds the anonymous options object the helper sends, and Files writes small files into the
 * host's folder and returns their paths. A send is checked through SharedDocuments, a create
 * through the base64 HTML it answers, and the error cases through errorMessage with nothing
 * recorded.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI;
using Xunit;

namespace ObteTia.Tests
{
    [Collection("SignServiceStub")]
    public class RDocsShareTests
    {
        /// <summary>
        /// Each reader becomes a recipient, and a send with no readers is refused. The send test
        /// expects AccessControl LimitReaders to come back as DistRestriction true.
        /// </summary>
        private static object Document(string fileName, params string[] readers)
        {
            return new
            {
                filename = fileName,
                senderAddress = StubHost.Email,
                documentOptions = new { Recipients = readers.Select(r => new { Email = r }), Subject = "Contract", Message = "Please read", Language = "en-US", Source = "RApp", AccessControl = "LimitReaders" }
            };
        }

        private static string[] Files(StubHost host, params string[] names)
        {
            return names.Select(n =>
            {
                string path = Path.Combine(host.Folder, n);
                // Each file holds "%PDF-1.4 " followed by its name, so decoded data can be matched
                // to the file it came from.
                File.WriteAllText(path, "%PDF-1.4 " + n);
                return path;
            }).ToArray();
        }

        [Fact]
        public void Send_records_the_document_for_its_readers()
        {
            using (var host = new StubHost())
            {
                var helper = new RDocsAPIHelper(host.LogPath, APILogLevels.DEBUG);
                // No sign-in is done; the helper gets the sender email. An email the host does not
                // know answers "Invalid token" in the last test.
                var response = helper.SendDocument(Document("contract.pdf", "a@b.example", "c@d.example"), "Q3 contract", Files(host, "contract.pdf"), StubHost.Email, "send");
                Assert.False(response.isErrorResponse);
                var recorded = host.Stub.SharedDocuments.Single();
                Assert.Equal(response.documentDto.Id, (string)recorded["Id"]);
                Assert.Equal(new[] { "a@b.example", "c@d.example" }, response.documentDto.Distributions.Select(d => d.Email));
                Assert.True(response.documentDto.DocumentOptions.DistRestriction);
                Assert.Equal("%PDF-1.4 contract.pdf", Encoding.UTF8.GetString(Convert.FromBase64String(response.documentDto.Data)));
            }
        }

        [Fact]
        public void Create_answers_an_HTML_document_that_decodes()
        {
            using (var host = new StubHost())
            {
                // Create with two files and no readers succeeds, unlike send. The HTML title is
                // the name passed to Document, and the page embeds b.pdf's base64 content.
                var response = new RDocsAPIHelper(host.LogPath, APILogLevels.DEBUG).SendDocument(Document("Both"), "", Files(host, "a.pdf", "b.pdf"), StubHost.Email, "create");
                Assert.False(response.isErrorResponse);
                string html = Encoding.UTF8.GetString(Convert.FromBase64String(response.documentDto.Rpd));
                Assert.StartsWith("<!DOCTYPE html>", html);
                Assert.Contains("<title>Both</title>", html);
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("%PDF-1.4 b.pdf")), html);
            }
        }

        [Fact]
        public void Missing_recipient_document_or_valid_token_answers_the_error()
        {
            using (var host = new StubHost())
            {
                var helper = new RDocsAPIHelper(host.LogPath, APILogLevels.DEBUG);
                var noRecipient = helper.SendDocument(Document("contract.pdf"), "", Files(host, "contract.pdf"), StubHost.Email, "send");
                Assert.True(noRecipient.isErrorResponse);
                Assert.Equal("At least one recipient is required.", noRecipient.errorMessage);
                // An empty path list answers its own error before any recipient or token check
                // applies.
                Assert.Equal("A document is required.", helper.SendDocument(Document("none", "a@b.example"), "", new string[0], StubHost.Email, "send").errorMessage);
                Assert.Equal("Invalid token", helper.SendDocument(Document("contract.pdf", "a@b.example"), "", Files(host, "contract.pdf"), "nobody@example.com", "send").errorMessage);
                // None of the refused sends was recorded.
                Assert.Empty(host.Stub.SharedDocuments);
            }
        }
    }
}
