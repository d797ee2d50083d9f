/*
 * Calls remote account services over HTTP: a form-based login, a JSON login, three user-info
 * lookups and a password-reset request. Every method builds its own client, waits on each call
 * synchronously through .Result, and parses the reply with Newtonsoft.Json. Logging reads the
 * static logPath and logLevel, which the constructor overwrites, so creating any instance changes
 * the log target for every instance and for later calls. The user-info methods take a token type
 * and a token and join them into the Authorization header.
 */
using Newtonsoft.Json;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Helpers;
using ObteTia.PInvokeRestAPI.Models.RCS;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BradeLix.PInvokeRestAPI.Models.RCS;

namespace ObteTia.PInvokeRestAPI
{
    public class RCSAPIHelper
    {
        public static APILogger Logger;
        /// <summary>
        /// Points to a file in the system temp folder until a constructor replaces it.
        /// </summary>
        public static string logPath = Path.Combine(Path.GetTempPath(), "MinoZo.APIPrintDriverApplication.txt");
        public static APILogLevels logLevel = APILogLevels.DEBUG;
        public RCSAPIHelper(string LogPathName, APILogLevels loglevel)
        {
            // These assignments write to static fields, so the last instance constructed decides
            // where every instance logs and at what level.
            logPath = LogPathName;
            logLevel = loglevel;
        }
        public LoginResponse AuthenticateUser(string username, string password)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "Authenticate user " + username, "RCSAPIHelper.cs", "AuthenticateUser");

            string url;

            // The token endpoint is appended to the RCS base link, and the body below is a
            // form-encoded OAuth password grant.
            url = APICommonHelper.GetRCSLink() + APIConstants.Endpoint.RCS.Token;
            string client_Id = @"YOUR_CLIENT_ID";
            // Only the exact value "Staging" switches the client id; any other environment value
            // keeps the default.
            if (APICommonHelper.GetEnvironmentValue() == "Staging")
            {
                client_Id = "YOUR_STAGING_CLIENT_ID";
            }
            // Username and password are URL-encoded so characters such as & or = cannot split the
            // form fields; the client id is appended unencoded.
            string content = "grant_type=password&username=" + WebUtility.UrlEncode(username) + "&password=" + WebUtility.UrlEncode(password) + "&client_id=" + client_Id;
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                var result = string.Empty;
                try
                {
                    // UploadString throws on a non-success status, so the catch handles HTTP
                    // errors as well as network failures.
                    result = client.UploadString(url, content);
                }
                catch (Exception ex)
                {
                    new APILogger(logPath, logLevel).Log(APILogLevels.ERROR, ex.ToString(), "RCSAPIHelper.cs", "AuthenticateUser");
                    // Rethrows after logging, so callers still receive the failure.
                    throw ex;
                }
                return JsonConvert.DeserializeObject<LoginResponse>(result);
            }
        }

        public LoginResponse RSignAuthenticateUser(string username, string password)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "RSignAuthenticateUser is called for username =" + username, "RCSAPIHelper.cs", "RSignAuthenticateUser");

            try
            {
                using (var client = new HttpClient())
                {
                    {
                        // Unlike AuthenticateUser, this posts JSON to the RSign base link instead
                        // of a form to the RCS link.
                        client.BaseAddress = new Uri(APICommonHelper.GetRSignLink());
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));


                        UserLoginToken userLoginToken = new UserLoginToken();
                        userLoginToken.EmailId = username;
                        userLoginToken.Password = password;

                        userLoginToken.Source = "RApp";
                        StringContent stringContent = new StringContent(JsonConvert.SerializeObject(userLoginToken), Encoding.UTF8, "application/json");

                        var response = client.PostAsync(APIConstants.Endpoint.RSign.Authentication.AuthenticateUser, stringContent).Result;
                        // The body is read and parsed before the status check, so an error reply's
                        // AuthMessage is available below.
                        var responseObject = new StreamReader(response.Content.ReadAsStreamAsync().Result).ReadToEnd();
                        var model = JsonConvert.DeserializeObject<LoginResponse>(responseObject);
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            new APILogger(logPath, logLevel).Log(APILogLevels.ERROR, "User is not authenticated", "RCSAPIHelper.cs", "RSignAuthenticateUser");
                            // The message is lower-cased before the compare, so case is ignored;
                            // only this one sentence is passed through to the caller, and every
                            // other failure gets the generic text.
                            if(model!=null && model.AuthMessage != null && model.AuthMessage.ToLower()== "your it administrator has restricted direct login to this application for your domain. please use your single sign-on to login to the application.")
                            {
                                throw new Exception(model.AuthMessage);                                
                            }
                            else
                            {
                                throw new Exception("User is not authenticated");
                            }
                        }
                        else
                        {
                            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "User is  authenticated", "RCSAPIHelper.cs", "RSignAuthenticateUser");
                        }

                        return model;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown above also pass through here, so a failed login is logged
                // twice: first as not authenticated, then with the full exception.
                new APILogger(logPath, logLevel).Log(APILogLevels.ERROR, ex.ToString(), "RCSAPIHelper.cs", "RSignAuthenticateUser");
                throw ex;
            }
        }
        public UserInfoResponse GetUserInfo(string tokenType, string token)
        {

            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "GetUserInfo is called", "RCSAPIHelper.cs", "GetUserInfo");

            using var client = new HttpClient { BaseAddress = new Uri(APICommonHelper.GetRCSLink()) };
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The header value is tokenType, a space, then token, for example "Bearer abc123".
            client.DefaultRequestHeaders.Add("Authorization", tokenType + " " + token);
            // The response status is not checked here; whatever body comes back is parsed below.
            var httpContent = client.GetAsync(APIConstants.Endpoint.RCS.RSignUserInfo).Result.Content.ReadAsStringAsync();
            // The body is parsed once into a loose object and then turned back into text before
            // the typed parse. An empty body gives null, which is returned as no answer.
            var returnValue = JsonConvert.DeserializeObject(httpContent.Result);
            return returnValue == null ? null : JsonConvert.DeserializeObject<UserInfoResponse>(returnValue.ToString());
        }
        public RMailUserInfoResponse GetRMailUserInfo(string tokenType, string token)
        {

            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "GetRMailUserInfo is called", "RCSAPIHelper.cs", "GetRMailUserInfo");

            using var client = new HttpClient { BaseAddress = new Uri(APICommonHelper.GetRCSLink()) };
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Authorization", tokenType + " " + token);
            // Same flow as GetUserInfo but against the RMail user-info endpoint; an empty body
            // returns null.
            var httpContent = client.GetAsync(APIConstants.Endpoint.RCS.RMailUserInfo).Result.Content.ReadAsStringAsync();
            var returnValue = JsonConvert.DeserializeObject(httpContent.Result);
            return returnValue == null ? null : JsonConvert.DeserializeObject<RMailUserInfoResponse>(returnValue.ToString());
        }
        public RestResponseMessage ForgotPassword(string userEmail, int server)
        {

            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "ForgotPassword is called", "RCSAPIHelper.cs", "ForgotPassword");


            // A server value of 1 picks the staging app link for the reset callback; any other
            // value, such as 0 or 2, picks production.
            ForgotPasswordModel model = new ForgotPasswordModel()
            {
                UserEmailAddress = userEmail,
                FromEmailAddress = "contracts@sender.example",
                CallbackUrl = server == 1 ? APIConstants.APIUrls.RSign_App_Stage + "Account/ResetPassword?en-us?" : APIConstants.APIUrls.RSign_App_Prod + "Account/ResetPassword?en-us?"
            };
            var json = JsonConvert.SerializeObject(model);
            StringContent stringContent = new StringContent(json, Encoding.UTF8, "application/json");

            // No Authorization header is added here, unlike in the user-info calls.
            using var client = new HttpClient { BaseAddress = new Uri(APICommonHelper.GetRCSLink()) };
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            var httpContent = client.PostAsync(APIConstants.Endpoint.RSign.Account.ForgotPassword, stringContent).Result.Content.ReadAsStringAsync();
            var returnValue = JsonConvert.DeserializeObject<RestResponseMessage>(httpContent.Result);
            // The null-conditional keeps an empty reply from throwing while logging, but
            // returnValue can still reach the caller as null.
            new APILogger(logPath, logLevel).Log(APILogLevels.DEBUG, "Response : "+returnValue?.ToString(), "RCSAPIHelper.cs", "ForgotPassword");
            return returnValue;
            
        }
        /// <summary>
        /// Declared async but contains no await: the request is waited on with .Result, so the
        /// calling thread blocks and the returned task is already complete.
        /// </summary>
        public async Task<RDocsUserInfoResponse> GetRDocsUserInfo(string tokenType, string token)
        {

            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "GetRDocsUserInfo is called", "RCSAPIHelper.cs", "GetRDocsUserInfo");

            using var client = new HttpClient { BaseAddress = new Uri(APICommonHelper.GetRCSLink()) };
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Authorization", tokenType + " " + token);
            var httpContent = client.GetAsync(APIConstants.Endpoint.RCS.RDocsUserInfo).Result.Content.ReadAsStringAsync();
            var returnValue = JsonConvert.DeserializeObject(httpContent.Result);
            return returnValue == null ? null : JsonConvert.DeserializeObject<RDocsUserInfoResponse>(returnValue.ToString());
        }
    }
}
