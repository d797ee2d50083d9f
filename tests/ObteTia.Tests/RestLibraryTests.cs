/*
 * Checks the REST helper methods against the sign service that StubHost starts for each test, plus
 * a few local helpers that need no service at all. Each RestLibraryTests case makes a fresh
 * StubHost in a using block, so its data folder is written and the service started before the
 * first call and stopped on Dispose. Most cases sign in with the seeded Jane Doe account and hand
 * the token to later calls. LocalHelperTests has no collection attribute, so it is not held to the
 * one-at-a-time order of the SignServiceStub collection.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using BradeLix.PInvokeRestAPI.Helpers;
using Microsoft.IdentityModel.Tokens;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Helpers;
using ObteTia.PInvokeRestAPI.Models.RMail;
using Xunit;

namespace ObteTia.Tests
{
    /// <summary>
    /// Joins the collection whose definition disables parallel runs, since every StubHost starts
    /// its service on one fixed port and two live hosts at once would clash.
    /// </summary>
    [Collection("SignServiceStub")]
    public class RestLibraryTests
    {
        [Fact]
        public void AuthenticateUser_gives_a_token_that_GetUserInfo_accepts_and_refuses_a_wrong_password()
        {
            using (var host = new StubHost())
            {
                // Each Helper() call makes a new RCSAPIHelper, so the token_type and access_token
                // from this login reply are what tie it to the next call.
                var login = host.Helper().AuthenticateUser(StubHost.Email, StubHost.Password);
                var info = host.Helper().GetUserInfo(login.token_type, login.access_token);
                Assert.Equal(200, info.StatusCode);
                // Jane and PRO come from the users.json row StubHost writes; the plan name,
                // Professional, is checked by the RMail and RDocs test instead.
                Assert.Equal("Jane", info.ResultContent.FirstName);
                Assert.Equal("PRO", info.ResultContent.Plan.Code);
                // A wrong password surfaces here as a WebException, while RSignAuthenticateUser
                // below is expected to throw with a fixed message instead.
                Assert.Throws<WebException>(() => host.Helper().AuthenticateUser(StubHost.Email, "wrong"));
            }
        }

        [Fact]
        public void RSignAuthenticateUser_refuses_a_wrong_password()
        {
            using (var host = new StubHost())
            {
                // ThrowsAny accepts any exception type, so only the message is pinned; the next
                // line then shows that the same account still signs in with the right password.
                var ex = Assert.ThrowsAny<Exception>(() => host.Helper().RSignAuthenticateUser(StubHost.Email, "wrong"));
                Assert.Equal("User is not authenticated", ex.Message);
                Assert.False(string.IsNullOrEmpty(host.Helper().RSignAuthenticateUser(StubHost.Email, StubHost.Password).access_token));
            }
        }

        [Fact]
        public void GetUserInfo_gives_401_for_an_unknown_token()
        {
            using (var host = new StubHost())
            {
                // A token the service never issued comes back as a 401 status in the reply, not as
                // an exception the way a failed login does.
                Assert.Equal(401, host.Helper().GetUserInfo("bearer", "not-issued").StatusCode);
            }
        }

        [Fact]
        public async Task GetRMailUserInfo_and_GetRDocsUserInfo_give_the_users_plan()
        {
            using (var host = new StubHost())
            {
                string token = host.SignIn();
                Assert.Equal("Professional", host.Helper().GetRMailUserInfo("bearer", token).ResultContent.PlanName);
                // GetRDocsUserInfo is the one awaited call, and its plan name sits a level deeper,
                // under RDocsUsage.
                Assert.Equal("Professional", (await host.Helper().GetRDocsUserInfo("bearer", token)).ResultContent.RDocsUsage.PlanName);
            }
        }

        [Fact]
        public void ForgotPassword_succeeds_for_a_known_address_only()
        {
            using (var host = new StubHost())
            {
                // ForgotPassword reports its status as a string, so the checks compare with "200"
                // and "400".
                Assert.Equal("200", host.Helper().ForgotPassword(StubHost.Email, 0).StatusCode);
                var unknown = host.Helper().ForgotPassword("nobody@example.com", 0);
                Assert.Equal("400", unknown.StatusCode);
                // Single fails the test unless the reply holds exactly one message, so the unknown
                // address must yield one message, with id UserNotFound.
                Assert.Equal("UserNotFound", unknown.Message.Single().MessageId);
            }
        }

        [Fact]
        public void MultipartFormPost_delivers_the_same_bytes()
        {
            using (var host = new StubHost())
            {
                // The content holds a CRLF line that starts with two dashes and a non-ASCII é, so
                // the byte-for-byte check below catches a body that was split on a false boundary
                // or re-encoded as text.
                byte[] pdf = Encoding.UTF8.GetBytes("%PDF-1.4\r\n--not a boundary\r\n\u00e9%%EOF");
                var parameters = new Dictionary<string, object>
                {
                    { "subject", "Contract" },
                    { "file", new FileParameter { File = pdf, FileName = "contract.pdf", ContentType = "application/pdf" } }
                };
                // The upload goes straight through FormUpload to the RMail upload endpoint on the
                // service's base URL, with the sign-in token passed under the name AuthToken; the
                // using block disposes the response.
                using (var response = FormUpload.MultipartFormPost(host.Stub.BaseUrl + APIConstants.Endpoint.RMail.UploadDocument, "RApp", parameters, "AuthToken", host.SignIn()))
                {
                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                }
                // Uploads holds the parts the service parsed, and each part is looked up by its
                // form name, so the order in which the dictionary yields them does not matter.
                var file = host.Stub.Uploads.Single(p => p.Name == "file");
                Assert.Equal("contract.pdf", file.FileName);
                Assert.Equal(pdf, file.Data);
                Assert.Equal("Contract", Encoding.UTF8.GetString(host.Stub.Uploads.Single(p => p.Name == "subject").Data));
            }
        }
    }

    public class LocalHelperTests
    {
        [Fact]
        public void EncryptQueryString_then_Decrypt_gives_the_text_back()
        {
            string text = "{\"Email\":\"jane.doe@example.com\",\"Type\":\"Settings\"}";
            string encrypted = Encrypt.EncryptQueryString(text, "esignapp");
            Assert.NotEqual(text, encrypted);
            Assert.Equal(text, Encrypt.Decrypt(encrypted, "esignapp"));
            // A failure gives no text, not the error message in its place.
            Assert.Null(Encrypt.EncryptQueryString(text, "short"));
            Assert.Null(Encrypt.Decrypt(encrypted, "short"));
            // Input that is not Base64 also gives null instead of throwing.
            Assert.Null(Encrypt.Decrypt("not base64", "esignapp"));
        }

        [Fact]
        public void GenerateToken_gives_a_JWT_whose_id_claim_validates_with_the_same_key()
        {
            // Validation below skips issuer and audience, so a pass proves the token was signed
            // with this same key string, is within its lifetime, and carries the id claim.
            string jwt = TokenHelper.GenerateToken("user-42");
            var parameters = new TokenValidationParameters
            {
                ValidateIssuer = false,
                ValidateAudience = false,
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.ASCII.GetBytes("REPLACE_WITH_JWT_SIGNING_KEY_OF_AT_LEAST_32_CHARS"))
            };
            var principal = new JwtSecurityTokenHandler().ValidateToken(jwt, parameters, out _);
            Assert.Equal("user-42", principal.Claims.Single(c => c.Type == "id").Value);
            // A null id gives null rather than a token.
            Assert.Null(TokenHelper.GenerateToken(null));
        }

        [Fact]
        public void APILogger_writes_at_or_above_its_level_to_its_dated_file_only()
        {
            // A fresh GUID folder keeps this run from reading lines left behind by an earlier run.
            string folder = Path.Combine(Path.GetTempPath(), "ObteTiaTests", Guid.NewGuid().ToString("N"));
            var logger = new APILogger(Path.Combine(folder, "app.txt"), APILogLevels.WARNING);
            logger.Log(APILogLevels.TRACE, "below the level");
            logger.Log(APILogLevels.ERROR, "at the level");
            // The file name gains the current year, month and day without zero padding, so month 3
            // and day 5 end the name in -3-5.txt, not -03-05.
            string dated = Path.Combine(folder, string.Format("app.{0}-{1}-{2}.txt", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day));
            Assert.Equal(dated, logger.FileName);
            string text = File.ReadAllText(dated);
            Assert.Contains("ERROR", text);
            Assert.Contains("at the level", text);
            // TRACE is below the WARNING level given to the constructor, so that line must not be
            // written.
            Assert.DoesNotContain("below the level", text);
        }
    }
}
