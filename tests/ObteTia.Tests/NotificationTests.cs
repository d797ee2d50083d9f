/*
 * Checks RSignAPIHelper's notification and settings calls against StubHost seeded with
 * notifications.json from Data, which holds defaults for RMail and RDocs and per-user events for
 * three sources. RSign and RMail calls use the token from SignIn, while RDocs calls use a JWT from
 * TokenHelper.GenerateToken for an email. The last test shows that each kind of token is refused
 * where the other is expected, and that a valid token for another email is refused too. Events are
 * handed out once per installation key, so the order of calls within a test matters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using BradeLix.PInvokeRestAPI.Helpers;
using BradeLix.PInvokeRestAPI.Models.RDocs;
using BradeLix.PInvokeRestAPI.Models.RMail;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI;
using Xunit;

namespace ObteTia.Tests
{
    [Collection("SignServiceStub")]
    public class NotificationTests
    {
        /// <summary>
        /// Defaults holds what the save-default calls store. Events holds one RSign, two RMail and
        /// one RDocs event for one user, all with expiry dates far in the future.
        /// </summary>
        private const string Data = @"{
  ""Defaults"": {
    ""RMail"": { ""Enabled"": true, ""ExpirationDays"": 14, ""Language"": ""en-us"", ""Events"": [ { ""Code"": ""MessageOpened"", ""Selected"": true }, { ""Code"": ""MessageDelivered"", ""Selected"": false } ] },
    ""RDocs"": { ""Enabled"": true, ""ExpirationDays"": 7, ""Language"": ""en-us"", ""Events"": [ { ""Code"": ""DocumentOpened"", ""Description"": ""Opened"", ""Selected"": true } ] }
  },
  ""Events"": { ""jane.doe@example.com"": {
    ""RSign"": [ { ""EnvelopeEventId"": 7, ""NotificationTypeCode"": ""SigningRequest"", ""EnvelopeId"": ""3f2c1a9e-0b1d-4c55-9a1e-7d2f5b8c6a01"", ""ExpirationDateInfo"": ""2099-01-01T00:00:00Z"", ""EDisplayCode"": ""ENV-7"" } ],
    ""RMail"": [ { ""Id"": ""rm-1"", ""Code"": ""MessageOpened"", ""ExpirationDate"": ""2099-01-01T00:00:00Z"" }, { ""Id"": ""rm-2"", ""Code"": ""MessageDelivered"", ""ExpirationDate"": ""2099-01-01T00:00:00Z"" } ],
    ""RDocs"": [ { ""Id"": ""rd-1"", ""Code"": ""DocumentOpened"", ""DocumentName"": ""Contract.pdf"", ""ExpirationDate"": ""2099-01-01T00:00:00Z"" } ] } }
}";

        private static StubHost Host() => new StubHost(files: new Dictionary<string, byte[]> { ["notifications.json"] = Encoding.UTF8.GetBytes(Data) });

        private static RSignAPIHelper Helper(StubHost host) => new RSignAPIHelper(host.LogPath, APILogLevels.DEBUG);

        /// <summary>
        /// The request asks only for MessageOpened, so of rm-1 and rm-2 only rm-1 is expected back.
        /// </summary>
        private static APIRequestUserPushNotificationEvents RMail(string installation) => new APIRequestUserPushNotificationEvents { EmailAddress = StubHost.Email, InstallationKey = installation, Events = new List<string> { "MessageOpened" } };

        [Fact]
        public void Each_source_answers_the_users_events_once_per_installation()
        {
            using (var host = Host())
            {
                string token = host.SignIn();
                string jwt = TokenHelper.GenerateToken(StubHost.Email);
                // Single() also asserts that exactly one RSign event comes back.
                var rsign = Helper(host).GetRSignNotificationEvents("install-1", token).Single();
                Assert.Equal(7, rsign.EnvelopeEventId);
                Assert.Equal("ENV-7", rsign.EDisplayCode);
                // A repeat request from install-1 gets nothing, while install-2 still receives the
                // same event.
                Assert.Empty(Helper(host).GetRSignNotificationEvents("install-1", token));
                Assert.Single(Helper(host).GetRSignNotificationEvents("install-2", token));

                Assert.Equal("rm-1", Helper(host).GetRMailNotificationEvents(RMail("install-1"), token).ResultContent.EventInfo.Single().Id);
                // RMail follows the same rule: the second request from install-1 answers an empty
                // list.
                Assert.Empty(Helper(host).GetRMailNotificationEvents(RMail("install-1"), token).ResultContent.EventInfo);

                var rdocs = new APIRequestRDocsUserPushNotificationEvents { EmailAddress = StubHost.Email, InstallationKey = "install-1" };
                // RDocs is called with the JWT rather than the sign-in token.
                Assert.Equal("Contract.pdf", Helper(host).GetRDocsNotificationEvents(rdocs, jwt).ResultContent.EventInfo.Single().DocumentName);
            }
        }

        [Fact]
        public void Saved_default_settings_are_what_the_user_settings_answer()
        {
            using (var host = Host())
            {
                string token = host.SignIn();
                // Before any save, the RMail settings call answers null.
                Assert.Null(Helper(host).GetRMailUserSettings(StubHost.Email, token));
                Assert.Equal(HttpStatusCode.OK, Helper(host).SaveRMailDefaultUserSettings(StubHost.Email, token).StatusCode);
                // The answer matches the RMail defaults in Data: enabled, 14 days, and only
                // MessageOpened selected.
                var settings = Helper(host).GetRMailUserSettings(StubHost.Email, token).ResultContent;
                Assert.True(settings.Enabled);
                Assert.Equal(14, settings.ExpirationDays);
                Assert.Equal(new[] { "MessageOpened" }, settings.Events.Where(e => e.Selected).Select(e => e.Code));

                // The RDocs save takes a JWT for the same email. The RSign save answers a bool
                // rather than a response.
                Assert.Equal(HttpStatusCode.OK, Helper(host).SaveRDocsDefaultUserSettings(StubHost.Email, TokenHelper.GenerateToken(StubHost.Email)).StatusCode);
                Assert.True(Helper(host).SaveRSignDefaultNotificationSettings(StubHost.Email, token));
            }
        }

        [Fact]
        public void An_unknown_token_or_another_users_request_is_refused()
        {
            using (var host = Host())
            {
                string token = host.SignIn();
                Assert.Null(Helper(host).GetRSignNotificationEvents("install-1", "not-issued"));
                Assert.False(Helper(host).SaveRSignDefaultNotificationSettings(StubHost.Email, "not-issued"));
                // A valid token is refused when it is used for another user's email.
                Assert.False(Helper(host).SaveRSignDefaultNotificationSettings("john@example.com", token));
                Assert.Null(Helper(host).GetRMailNotificationEvents(RMail("install-1"), "not-issued"));
                Assert.Null(Helper(host).SaveRMailDefaultUserSettings(StubHost.Email, "not-issued"));
                Assert.Null(Helper(host).GetRMailUserSettings("john@example.com", token));
                // The sign-in token is refused where a JWT is expected, and so is a JWT issued for
                // another user.
                Assert.Null(Helper(host).SaveRDocsDefaultUserSettings(StubHost.Email, token));
                Assert.Null(Helper(host).SaveRDocsDefaultUserSettings(StubHost.Email, TokenHelper.GenerateToken("john@example.com")));
                // Nothing was delivered by the refused calls.
                Assert.Single(Helper(host).GetRSignNotificationEvents("install-1", token));
            }
        }
    }
}
