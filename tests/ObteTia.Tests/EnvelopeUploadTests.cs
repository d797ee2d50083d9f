/*
 * Exercises RSignAPIHelper's envelope upload and status calls against StubHost. Each test checks
 * both the helper's responses and what the host recorded in UploadedEnvelopes.
 * HostWithCompletedEnvelope seeds envelopes.json with one completed envelope, a state the helper
 * cannot create itself. That seeded entry is why the refusal test expects exactly one recorded
 * envelope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI;
using ObteTia.PInvokeRestAPI.Models.RSign;
using Xunit;

namespace ObteTia.Tests
{
    [Collection("SignServiceStub")]
    public class EnvelopeUploadTests
    {
        /// <summary>
        /// This envelope is seeded with status Completed and no documents.
        /// </summary>
        private const string CompletedId = "6b29fc40-ca47-4e6b-8c1a-3e2f1d0a9b11";

        /// <summary>
        /// A new helper is created per call, logging at DEBUG into the host's log path.
        /// </summary>
        private static RSignAPIHelper Helper(StubHost host) => new RSignAPIHelper(host.LogPath, APILogLevels.DEBUG);

        /// <summary>
        /// Each document's data is the base64 of "%PDF " followed by its name. For example, "a.pdf"
        /// becomes the base64 of "%PDF a.pdf", so recorded data shows which document it came from.
        /// </summary>
        private static List<APIEnvelopeDocumentRequest> Documents(params string[] names) =>
            names.Select(n => new APIEnvelopeDocumentRequest { Name = n, DocumentBase64Data = Convert.ToBase64String(Encoding.UTF8.GetBytes("%PDF " + n)) }).ToList();

        private static StubHost HostWithCompletedEnvelope() => new StubHost(files: new Dictionary<string, byte[]>
        {
            { "envelopes.json", Encoding.UTF8.GetBytes("[{\"EnvelopeId\":\"" + CompletedId + "\",\"EnvelopeCode\":\"ENV-1001\",\"Sender\":\"" + StubHost.Email + "\",\"Kind\":\"Envelope\",\"Status\":\"Completed\",\"Documents\":[]}]") }
        });

        [Fact]
        public void Each_upload_action_records_the_files_sent_and_answers_where_to_finish()
        {
            using (var host = new StubHost())
            {
                string token = host.SignIn();
                var envelope = Helper(host).InitializeEnvelope(Documents("a.pdf", "b.pdf"), false, token);
                var draft = Helper(host).InitializeEnvelope(Documents("c.pdf"), true, token);
                var template = Helper(host).InitializeTemplate(Documents("d.pdf"), token);
                var appended = Helper(host).AppendToEnvelope(envelope.EnvelopeId, Documents("e.pdf"), token);

                // Renders a recorded envelope as Kind:Name=Data,... so that one string comparison
                // checks its kind, its document order and its content.
                Func<APIResponseUploadEnvelope, string> held = r =>
                {
                    var e = host.Stub.UploadedEnvelopes.Single(x => (string)x["EnvelopeId"] == r.EnvelopeId.ToString());
                    return e["Kind"] + ":" + string.Join(",", e["Documents"].Select(d => (string)d["Name"] + "=" + (string)d["Data"]));
                };
                Assert.Equal(200, appended.StatusCode);
                Assert.Equal(envelope.EnvelopeCode, appended.EnvelopeCode);
                // The append added e.pdf after a.pdf and b.pdf in the original envelope rather
                // than creating a new one.
                Assert.Equal("Envelope:" + string.Join(",", Documents("a.pdf", "b.pdf", "e.pdf").Select(d => d.Name + "=" + d.DocumentBase64Data)), held(envelope));
                Assert.StartsWith("Draft:c.pdf=", held(draft));
                Assert.StartsWith("Template:d.pdf=", held(template));
                // The envelope, the draft and the template each get their own code.
                Assert.Equal(3, new[] { envelope.EnvelopeCode, draft.EnvelopeCode, template.EnvelopeCode }.Distinct().Count());
                Assert.Contains(envelope.EnvelopeId.ToString(), envelope.EnvelopeUrl);
            }
        }

        [Fact]
        public void Status_says_whether_an_envelope_can_still_take_documents()
        {
            using (var host = HostWithCompletedEnvelope())
            {
                string token = host.SignIn();
                var envelope = Helper(host).InitializeEnvelope(Documents("a.pdf"), false, token);
                var template = Helper(host).InitializeTemplate(Documents("b.pdf"), token);

                var recorded = Helper(host).GetEnvelopeStatus(envelope.EnvelopeId, token);
                Assert.Equal(200, recorded.StatusCode);
                // A freshly initialized envelope can take documents. The template and the
                // completed envelope cannot, and an unknown id answers 404.
                Assert.True(recorded.CanAppend);
                Assert.False(Helper(host).GetEnvelopeStatus(template.EnvelopeId, token).CanAppend);
                var completed = Helper(host).GetEnvelopeStatus(new Guid(CompletedId), token);
                Assert.Equal("Completed", completed.Status);
                Assert.False(completed.CanAppend);
                var unknown = Helper(host).GetEnvelopeStatus(Guid.NewGuid(), token);
                Assert.Equal(404, unknown.StatusCode);
                Assert.False(unknown.CanAppend);

                // Appending to the completed envelope is refused with 400, and its recorded
                // document list stays empty.
                Assert.Equal(400, Helper(host).AppendToEnvelope(new Guid(CompletedId), Documents("c.pdf"), token).StatusCode);
                Assert.Empty(host.Stub.UploadedEnvelopes.Single(e => (string)e["EnvelopeId"] == CompletedId)["Documents"]);
            }
        }

        [Fact]
        public void An_unknown_token_or_no_documents_is_refused_and_nothing_is_recorded()
        {
            using (var host = HostWithCompletedEnvelope())
            {
                string token = host.SignIn();
                Assert.Equal(401, Helper(host).InitializeEnvelope(Documents("a.pdf"), false, "not-issued").StatusCode);
                Assert.Equal(401, Helper(host).InitializeTemplate(Documents("a.pdf"), "not-issued").StatusCode);
                Assert.Equal(401, Helper(host).GetEnvelopeStatus(new Guid(CompletedId), "not-issued").StatusCode);
                // An empty document list is refused with 400 even with a valid token.
                Assert.Equal(400, Helper(host).InitializeEnvelope(new List<APIEnvelopeDocumentRequest>(), false, token).StatusCode);
                // After every refusal, UploadedEnvelopes still holds only the seeded envelope.
                Assert.Single(host.Stub.UploadedEnvelopes);
            }
        }
    }
}
