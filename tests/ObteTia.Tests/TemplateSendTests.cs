/*
 * Covers listing templates and rules, reading their details, and sending envelopes from a
 * template, a rule or tags, all through RSignAPIHelper against a service seeded with a
 * templates.json file. Host seeds one template and one rule that share the same two roles, and
 * FromTemplate builds a request that maps one recipient to each role and carries a small Base64
 * PDF. The tests compare what the service recorded in SentEnvelopes with each reply. Refused
 * sends, whether for an unknown id, a rule sent as a template or an unknown token, must answer a
 * status other than OK and record nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI;
using ObteTia.PInvokeRestAPI.Models.RSign;
using Xunit;

namespace ObteTia.Tests
{
    [Collection("SignServiceStub")]
    public class TemplateSendTests
    {
        /// <summary>
        /// Fixed role type ids, because the same values must appear both in the seeded role list
        /// and in the recipient mapping of each send request.
        /// </summary>
        private static readonly Guid Signer = new Guid("c20c350e-1c6d-4c03-9154-2cc688c099cb");
        private static readonly Guid Prefill = new Guid("712f1a0b-1ac6-4013-8d74-aac4a9bf5568");
        /// <summary>
        /// Static and created once per class, so every Host call in this class seeds the same
        /// template and rule ids that the tests then ask for.
        /// </summary>
        private static readonly Guid Template = Guid.NewGuid();
        private static readonly Guid Rule = Guid.NewGuid();

        private static StubHost Host()
        {
            // Both entries share this role JSON, whose role IDs are fresh GUIDs made once here;
            // the Signer role has order 1 and the Prefill role order 0.
            string roles = "[{\"ID\":\"" + Guid.NewGuid() + "\",\"RoleTypeID\":\"" + Signer + "\",\"RoleName\":\"Client\",\"Order\":1},{\"ID\":\"" + Guid.NewGuid() + "\",\"RoleTypeID\":\"" + Prefill + "\",\"RoleName\":\"Sender\",\"Order\":0}]";
            // The Type field sets the two entries apart, and the details test expects the rule id
            // looked up as "Template" to give null.
            string json = "[{\"ID\":\"" + Template + "\",\"Name\":\"NDA\",\"Type\":\"Template\",\"Subject\":\"Sign the NDA\",\"IsSequenceCheck\":true,\"IsTemplateEditable\":true,\"RoleList\":" + roles + "},"
                + "{\"ID\":\"" + Rule + "\",\"Name\":\"Invoice\",\"Type\":\"Rule\",\"IsRuleEditable\":false,\"RoleList\":" + roles + "}]";
            // The files argument makes StubHost write templates.json beside its other seed files
            // before the service starts.
            return new StubHost(files: new Dictionary<string, byte[]> { { "templates.json", Encoding.UTF8.GetBytes(json) } });
        }

        private static RSignAPIHelper Helper(StubHost host) => new RSignAPIHelper(host.LogPath, APILogLevels.DEBUG);

        private static List<APIEnvelopeDocumentRequest> Documents() => new List<APIEnvelopeDocumentRequest>
        {
            new APIEnvelopeDocumentRequest { Name = "Contract.pdf", DocumentBase64Data = Convert.ToBase64String(Encoding.ASCII.GetBytes("%PDF-1.4 contract")) }
        };

        /// <summary>
        /// The Signer role goes to Ann with order 1, and the Prefill role to the signed-in user
        /// with order 0.
        /// </summary>
        private static TemplateDataRequest FromTemplate(Guid id, string token) => new TemplateDataRequest
        {
            TemplateID = id,
            Subject = "Sign the NDA",
            AuthToken = token,
            Documents = Documents(),
            TemplateRoleRecipientMapping = new List<TemplateRoleBasicInfo>
            {
                new TemplateRoleBasicInfo { RecipientTypeID = Signer, RecipientName = "Ann", RecipientEmail = "ann@example.com", Order = 1 },
                new TemplateRoleBasicInfo { RecipientTypeID = Prefill, RecipientName = "Jane(P)", RecipientEmail = StubHost.Email, Order = 0 }
            }
        };

        [Fact]
        public void The_list_names_templates_and_rules_and_the_details_give_the_roles()
        {
            using (var host = Host())
            {
                string token = host.SignIn();
                var list = Helper(host).GetTemplateOrRuleList(token);
                Assert.Equal("NDA", list.Templates[Template]);
                Assert.Equal("Invoice", list.Rules[Rule]);
                // Neither seeded entry is a template master, so that list is expected to be empty.
                Assert.Empty(list.TemplateMasters);

                var details = Helper(host).GetTemplateOrRuleDetails(Template, "Template", token);
                Assert.True(details.IsSequenceCheck);
                Assert.Equal("Sign the NDA", details.Subject);
                // Roles come back in seeded order, Signer then Prefill, not sorted by their Order
                // values 1 and 0.
                Assert.Equal(new[] { Signer, Prefill }, details.RoleList.Select(r => r.RoleTypeID));
                Assert.Equal(new int?[] { 1, 0 }, details.RoleList.Select(r => r.Order));

                Assert.NotNull(Helper(host).GetTemplateOrRuleDetails(Rule, "Rule", token));
                Assert.Null(Helper(host).GetTemplateOrRuleDetails(Rule, "Template", token));
                // A token the service never issued makes the list call give null rather than an
                // empty list.
                Assert.Null(Helper(host).GetTemplateOrRuleList("not-issued"));
            }
        }

        [Fact]
        public void A_send_from_a_template_or_a_rule_records_the_documents_and_answers_the_code()
        {
            using (var host = Host())
            {
                string token = host.SignIn();
                var reply = Helper(host).SendEnvelopeFromTemplateOrRule(FromTemplate(Template, token), "Template", "v1.0.0.0");
                Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
                var envelope = host.Stub.SentEnvelopes.Single();
                // The reply's envelope code must match the one the service recorded, and the
                // document must arrive with the same name and the same bytes after the Base64
                // round trip.
                Assert.Equal(reply.EnvelopeCode, (string)envelope["EnvelopeCode"]);
                Assert.Equal("Contract.pdf", (string)envelope["Documents"][0]["Name"]);
                Assert.Equal("%PDF-1.4 contract", Encoding.ASCII.GetString(Convert.FromBase64String((string)envelope["Documents"][0]["DocumentBase64Data"])));
                // Only the Prefill recipient, the signed-in user, gets a signing URL, and it
                // contains the envelope code; the Signer's URL is null.
                Assert.Null(reply.RecipientList.Single(r => r.Type == "Signer").SigningUrl);
                Assert.Contains(reply.EnvelopeCode, reply.RecipientList.Single(r => r.Type == "Prefill").SigningUrl);

                var fromRule = Helper(host).SendEnvelopeFromTemplateOrRule(FromTemplate(Rule, token), "Rule", "v1.0.0.0");
                Assert.Equal(HttpStatusCode.OK, fromRule.StatusCode);
                // Each send gets its own code, and both sends are recorded, so the count is two.
                Assert.NotEqual(reply.EnvelopeCode, fromRule.EnvelopeCode);
                Assert.Equal(2, host.Stub.SentEnvelopes.Count);
            }
        }

        [Fact]
        public void A_send_from_tags_answers_its_code_under_Data()
        {
            using (var host = Host())
            {
                var request = new APIEnvelopeRequest
                {
                    Subject = "Tagged",
                    AuthToken = host.SignIn(),
                    Documents = Documents(),
                    Recipients = new List<APIEnvelopeRecipientRequest>
                    {
                        new APIEnvelopeRecipientRequest { Name = "Ann", Email = "ann@example.com", RecipientType = "signer", Order = 1, Controls = new List<APIControlRequest> { new APIControlRequest() } }
                    }
                };
                // A tag send answers with an int status and nests the envelope code and recipients
                // under Data, while template sends use an HttpStatusCode and keep them at the top
                // level.
                var reply = Helper(host).SendEnvelopeFromTags(request, "v1.0.0.0");
                Assert.Equal(200, reply.StatusCode);
                Assert.Equal(reply.Data.EnvelopeCode, (string)host.Stub.SentEnvelopes.Single()["EnvelopeCode"]);
                Assert.Equal("Signer", reply.Data.RecipientList.Single().Type);

                // The same request is sent again with its document list emptied, so the only
                // change is the missing document, and the service answers 400 with a message.
                request.Documents.Clear();
                reply = Helper(host).SendEnvelopeFromTags(request, "v1.0.0.0");
                Assert.Equal(400, reply.StatusCode);
                Assert.False(string.IsNullOrEmpty(reply.Message));
            }
        }

        [Fact]
        public void A_refused_send_answers_a_status_other_than_OK_with_the_servers_message()
        {
            using (var host = Host())
            {
                string token = host.SignIn();
                // A fresh GUID matches no seeded template.
                var unknown = Helper(host).SendEnvelopeFromTemplateOrRule(FromTemplate(Guid.NewGuid(), token), "Template", "v1.0.0.0");
                Assert.NotEqual(HttpStatusCode.OK, unknown.StatusCode);
                Assert.Equal("Template not found", unknown.Message);

                // The rule's id exists, yet sending it as type Template is expected to be refused.
                var ruleAsTemplate = Helper(host).SendEnvelopeFromTemplateOrRule(FromTemplate(Rule, token), "Template", "v1.0.0.0");
                Assert.NotEqual(HttpStatusCode.OK, ruleAsTemplate.StatusCode);

                var unknownToken = Helper(host).SendEnvelopeFromTemplateOrRule(FromTemplate(Template, "not-issued"), "Template", "v1.0.0.0");
                Assert.Equal(HttpStatusCode.Unauthorized, unknownToken.StatusCode);
                Assert.Equal("Invalid token", unknownToken.Message);
                // None of the three refused sends may leave an envelope behind.
                Assert.Empty(host.Stub.SentEnvelopes);
            }
        }
    }
}
