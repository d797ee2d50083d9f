// Stand-in for the remote services the programs call: the sign-in service (RCS), the signing
// service (RSign) with its storage/download API, the mail service (RMail) and the document service
// (RDocs). Not the real services: a small HttpListener on 127.0.0.1 whose state is loaded from a
// data folder and kept in memory. This file is the core (sign-in, storage, downloads, uploads);
// the SignServiceStub.*.cs parts serve the other APIs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.SignService
{
    /// <summary>
    /// Answers every request from the request itself and the state loaded from the data folder:
    /// users.json (e-mail, password, names, plan), storage.json (storage settings by e-mail),
    /// documents.json (documents waiting for download, each naming a file in the folder), and the
    /// parts' own files (templates.json, envelopes.json, notifications.json).
    /// </summary>
    public partial class SignServiceStub
    {
        /// <summary>
        /// One part of a multipart upload as the stand-in received it.
        /// </summary>
        public class UploadedPart
        {
            public string Name { get; set; }
            public string FileName { get; set; }
            public byte[] Data { get; set; }
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFolder;
        private readonly object locker = new object();
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private JArray users;
        private JObject storage;
        private JArray documents;

        /// <summary>
        /// The parts of every multipart upload received, in order.
        /// </summary>
        public List<UploadedPart> Uploads { get; } = new List<UploadedPart>();

        public string BaseUrl { get; }

        public SignServiceStub(int port, string dataFolder)
        {
            this.dataFolder = dataFolder;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            users = JArray.Parse(File.ReadAllText(Path.Combine(dataFolder, "users.json")));
            storage = JObject.Parse(ReadOrDefault("storage.json", "{}"));
            documents = JArray.Parse(ReadOrDefault("documents.json", "[]"));
            listener.Prefixes.Add(BaseUrl);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            var stub = new SignServiceStub(port, data);
            stub.Start();
            Console.WriteLine("SignServiceStub listening on " + stub.BaseUrl + " with data from " + Path.GetFullPath(data));
            Thread.Sleep(Timeout.Infinite);
        }

        private string ReadOrDefault(string name, string fallback)
        {
            string path = Path.Combine(dataFolder, name);
            return File.Exists(path) ? File.ReadAllText(path) : fallback;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    lock (locker)
                    {
                        Handle(context);
                    }
                }
                catch (Exception ex)
                {
                    Reply(context, 500, new { Message = ex.Message });
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath.Trim('/');
            string lower = path.ToLowerInvariant();
            byte[] body;
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }

            if (lower == "token" && request.HttpMethod == "POST")
            {
                var form = ParseForm(Encoding.UTF8.GetString(body));
                JObject user = FindUser(Get(form, "username"));
                // Every failure here gets invalid_grant, including a grant_type other than
                // password and a missing client_id. An OAuth 2.0 token endpoint would answer those
                // two cases with unsupported_grant_type and invalid_request.
                if (Get(form, "grant_type") != "password" || string.IsNullOrEmpty(Get(form, "client_id")) || user == null || (string)user["Password"] != Get(form, "password"))
                {
                    Reply(context, 400, new { error = "invalid_grant", error_description = "The user name or password is incorrect." });
                    return;
                }
                // Issued tokens stay in the tokens dictionary until the process ends. This stub
                // therefore keeps accepting a token after the 86400 seconds it announces in
                // expires_in, unlike a server that holds to that lifetime.
                Reply(context, 200, new { access_token = Issue(user), token_type = "bearer", expires_in = 86400 });
            }
            else if (lower == "api/v1/rsign/userinfo" || lower == "api/v1/users/usageremaining" || lower == "api/v1/users/productlineusageremaining")
            {
                JObject user = UserOfHeader(request.Headers["Authorization"], "bearer ");
                if (user == null)
                {
                    Reply(context, 200, new { Status = "Unauthorized", StatusCode = 401, StatusText = "Unauthorized", Message = new[] { "Invalid token" } });
                    return;
                }
                var usage = new { PlanName = (string)user["PlanName"], OnTrialPlan = false, PlanType = (string)user["PlanCode"], UnitsRemaining = 100, AllowedUnits = 100, UnitsSent = 0 };
                object content;
                if (lower.EndsWith("userinfo"))
                {
                    content = new { FirstName = (string)user["FirstName"], LastName = (string)user["LastName"], Email = (string)user["Email"], Status = "Active", Plan = new { Code = (string)user["PlanCode"], Name = (string)user["PlanName"] } };
                }
                else if (lower.EndsWith("productlineusageremaining"))
                {
                    content = new { RDocsUsage = usage };
                }
                else
                {
                    content = usage;
                }
                Reply(context, 200, new { Status = "Success", StatusCode = 200, StatusText = "OK", Message = new string[0], ResultContent = content });
            }
            else if (lower == "api/v1/account/forgotpassword")
            {
                var model = JObject.Parse(Encoding.UTF8.GetString(body));
                bool known = FindUser((string)model["UserEmailAddress"]) != null && !string.IsNullOrEmpty((string)model["CallbackUrl"]);
                Reply(context, 200, new
                {
                    Status = known ? "Success" : "Error",
                    StatusCode = known ? "200" : "400",
                    StatusText = known ? "OK" : "BadRequest",
                    Message = new[] { new { Message = known ? "A password reset link has been sent." : "The e-mail address is not registered.", MessageId = known ? "PasswordResetSent" : "UserNotFound" } }
                });
            }
            else if (lower == "api/v1/authentication/authenticateuser")
            {
                var login = JObject.Parse(Encoding.UTF8.GetString(body));
                JObject user = FindUser((string)login["EmailId"]);
                if (user == null || (string)user["Password"] != (string)login["Password"])
                {
                    Reply(context, 401, new { AuthMessage = "The user name or password is incorrect." });
                    return;
                }
                Reply(context, 200, new { access_token = Issue(user), token_type = "bearer", expires_in = 86400, AuthMessage = "User is authenticated" });
            }
            else if (lower == "api/upload" && request.HttpMethod == "POST")
            {
                var parts = ParseMultipart(body, request.ContentType);
                Uploads.AddRange(parts);
                Reply(context, 200, parts.Select(p => new { p.Name, p.FileName, Size = p.Data.Length }));
            }
            else if (lower.StartsWith("api/v1/storage/rappgetuserstoragesettings/"))
            {
                string[] segments = path.Split('/');
                string email = Uri.UnescapeDataString(segments[segments.Length - 2]);
                if (!Authorized(context, email))
                {
                    return;
                }
                var settings = storage[email.ToLowerInvariant()] as JObject;
                int pending = segments[segments.Length - 1] == "True" ? Pending(email).Count() : 0;
                Reply(context, 200, new { StatusMessage = "OK", Message = settings == null ? "No storage settings" : "Storage settings", StorageSettings = settings, RSignDownloadDocumentsCount = pending });
            }
            else if (lower.StartsWith("api/v1/document/rappdownloadfinalsigneddocuments/"))
            {
                string email = Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
                if (!Authorized(context, email))
                {
                    return;
                }
                var items = Pending(email).Take(30).Select(d => new
                {
                    EnvelopeId = ((string)d["EnvelopeId"]).ToLowerInvariant(),
                    EnvelopeCode = (string)d["EnvelopeCode"],
                    Base64FileData = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(dataFolder, (string)d["File"]))),
                    FileName = (string)d["FileName"],
                    FileType = (string)d["FileType"]
                }).ToList();
                Reply(context, 200, new { StatusMessage = "OK", Message = items.Count + " documents", APIResponseDownloadFinalEnvelope = items });
            }
            else if (lower == "api/v1/storage/rappsavedownloaddocumentsinfo" && request.HttpMethod == "POST")
            {
                var info = JObject.Parse(Encoding.UTF8.GetString(body));
                string email = (string)info["Email"];
                if (!Authorized(context, email))
                {
                    return;
                }
                var envelopeIds = new HashSet<string>(((info["dtEnvelopeId"] as JArray) ?? new JArray()).Select(r => ((string)r["EnvelopeId"] ?? "").ToLowerInvariant()));
                var reported = Pending(email).Where(d => envelopeIds.Contains(((string)d["EnvelopeId"]).ToLowerInvariant())).ToList();
                reported.ForEach(d => d["Reported"] = true);
                Reply(context, 200, new { StatusMessage = "OK", Message = reported.Count + " documents reported" });
            }
            else if ((lower == "api/v1/storage/rappsavedefaultuserstoragesettings" || lower == "api/v1/storage/rappsaveuserstoragesettingdetails" || lower == "api/v1/storage/rappupdateuserstoragesetting") && request.HttpMethod == "POST")
            {
                var save = JObject.Parse(Encoding.UTF8.GetString(body));
                string email = ((string)save["EmailAddress"])?.ToLowerInvariant();
                var settings = save["StorageSettings"] as JObject;
                if (!Authorized(context, email))
                {
                    return;
                }
                if (settings == null || !(settings["StorageOptions"] is JArray options) || options.Count == 0)
                {
                    Reply(context, 400, new { StatusMessage = "BadRequest", Message = "Storage settings with a storage option are required" });
                    return;
                }
                // The default is recorded only for a user who has no settings yet.
                if (!(lower.EndsWith("rappsavedefaultuserstoragesettings") && storage[email] != null))
                {
                    settings["StorageSettingId"] = (int?)storage[email]?["StorageSettingId"] ?? storage.Count + 1;
                    storage[email] = settings;
                }
                Reply(context, 200, new { StatusMessage = "OK", Message = "Storage settings saved", StorageSettings = storage[email] });
            }
            else if (!HandleRSign(context, path, body) && !HandleEnvelopes(context, path, body) && !HandleRMail(context, path, body) && !HandleRDocs(context, path, body) && !HandleNotifications(context, path, body))
            {
                Reply(context, 404, new { Message = "No endpoint " + request.HttpMethod + " " + path });
            }
        }

        /// <summary>
        /// The user whose token the AuthToken header carries, or null for a token it did not issue.
        /// </summary>
        private JObject UserOfAuthToken(HttpListenerContext context)
        {
            return tokens.TryGetValue(context.Request.Headers["AuthToken"] ?? "", out string email) ? FindUser(email) : null;
        }

        private string Issue(JObject user)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = ((string)user["Email"]).ToLowerInvariant();
            return token;
        }

        private JObject FindUser(string email)
        {
            return users.OfType<JObject>().FirstOrDefault(u => string.Equals((string)u["Email"], email, StringComparison.OrdinalIgnoreCase));
        }

        private JObject UserOfHeader(string header, string scheme)
        {
            if (header == null || !header.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return tokens.TryGetValue(header.Substring(scheme.Length).Trim(), out string email) ? FindUser(email) : null;
        }

        /// <summary>
        /// The AuthToken header must be a token issued to the user the request names.
        /// </summary>
        private bool Authorized(HttpListenerContext context, string email)
        {
            string token = context.Request.Headers["AuthToken"] ?? "";
            if (email != null && tokens.TryGetValue(token, out string owner) && owner == email.ToLowerInvariant())
            {
                return true;
            }
            Reply(context, 401, new { StatusMessage = "Unauthorized", Message = "Invalid token" });
            return false;
        }

        private IEnumerable<JObject> Pending(string email)
        {
            return documents.OfType<JObject>().Where(d => string.Equals((string)d["Email"], email, StringComparison.OrdinalIgnoreCase) && d["Reported"] == null);
        }

        private static Dictionary<string, string> ParseForm(string form)
        {
            return form.Split('&').Where(p => p.Contains("=")).ToDictionary(p => WebUtility.UrlDecode(p.Substring(0, p.IndexOf('='))), p => WebUtility.UrlDecode(p.Substring(p.IndexOf('=') + 1)));
        }

        private static string Get(Dictionary<string, string> form, string key)
        {
            return form.TryGetValue(key, out string value) ? value : null;
        }

        private static List<UploadedPart> ParseMultipart(byte[] body, string contentType)
        {
            var parts = new List<UploadedPart>();
            string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"');
            byte[] marker = Encoding.ASCII.GetBytes(boundary);
            int start = IndexOf(body, marker, 0);
            while (start >= 0)
            {
                int headerStart = start + marker.Length + 2;
                int next = IndexOf(body, marker, headerStart);
                if (next < 0)
                {
                    break;
                }
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headerStart);
                string headers = Encoding.UTF8.GetString(body, headerStart, headerEnd - headerStart);
                int dataStart = headerEnd + 4;
                // The part's data ends with the CRLF that comes before the next boundary.
                byte[] data = body.Skip(dataStart).Take(next - 2 - dataStart).ToArray();
                parts.Add(new UploadedPart { Name = HeaderValue(headers, "name"), FileName = HeaderValue(headers, "filename"), Data = data });
                start = next;
            }
            return parts;
        }

        private static string HeaderValue(string headers, string name)
        {
            string key = " " + name + "=\"";
            int at = headers.IndexOf(key);
            return at < 0 ? null : headers.Substring(at + key.Length, headers.IndexOf('"', at + key.Length) - at - key.Length);
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        private static void Reply(HttpListenerContext context, int status, object body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
