// Part of the SignServiceStub stand-in: the document service (RDocs). Not the real service: it
// accepts the bearer JWTs the library's TokenHelper signs, records each shared document in memory
// and, for "create", answers an HTML page holding the document.
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs.SignService
{
    public partial class SignServiceStub
    {
        /// <summary>
        /// The key TokenHelper signs with; the service checking its tokens must use the same one.
        /// </summary>
        private const string RDocsSigningKey = "REPLACE_WITH_JWT_SIGNING_KEY_OF_AT_LEAST_32_CHARS";

        /// <summary>
        /// The documents shared through api/v1/docs/send, each as the DocumentDto answered for it
        /// plus the names of its files.
        /// </summary>
        public JArray SharedDocuments { get; } = new JArray();

        /// <summary>
        /// Answers the request when it is one of this part's endpoints; false leaves it to the others.
        /// </summary>
        private bool HandleRDocs(HttpListenerContext context, string path, byte[] body)
        {
            if (path.ToLowerInvariant() != "api/v1/docs/send" || context.Request.HttpMethod != "POST")
            {
                return false;
            }
            JObject user = UserOfJwt(context.Request.Headers["Authorization"]);
            if (user == null)
            {
                Reply(context, 401, new { isErrorResponse = true, errorMessage = "Invalid token" });
                return true;
            }
            var parts = ParseMultipart(body, context.Request.ContentType);
            var files = parts.Where(p => p.FileName != null).ToList();
            string Field(string name) => parts.Where(p => p.Name == name && p.FileName == null).Select(p => Encoding.UTF8.GetString(p.Data)).FirstOrDefault();
            string json = Field("document");
            var document = json == null ? null : JObject.Parse(json);
            var options = document?["documentOptions"] as JObject ?? new JObject();
            var readers = ((options["Recipients"] as JArray) ?? new JArray()).Select(r => ((string)r["Email"] ?? "").Trim()).ToList();
            bool create = Field("type") == "create";
            string error = document == null || files.Count == 0 || files.Any(f => f.Data.Length == 0) ? "A document is required."
                : !create && readers.Count == 0 ? "At least one recipient is required."
                : readers.Any(r => !r.Contains("@")) ? "Every recipient must be an e-mail address." : null;
            if (error != null)
            {
                Reply(context, 400, new { isErrorResponse = true, errorMessage = error });
                return true;
            }
            string id = Guid.NewGuid().ToString();
            string fileName = (string)document["filename"] ?? files[0].FileName;
            var record = JObject.FromObject(new
            {
                Id = id,
                DocumentId = id,
                OwnerId = ((string)user["Email"]).ToLowerInvariant(),
                FileName = fileName,
                SenderAddress = (string)document["senderAddress"],
                DocumentOptions = new
                {
                    Recipients = readers.Select(r => new { Email = r }),
                    Subject = (string)options["Subject"],
                    Message = (string)options["Message"],
                    SideNote = Field("description"),
                    Language = (string)options["Language"],
                    Enabled = true,
                    OpenRecord = true,
                    ReaderEmail = (string)options["AccessControl"] != "TrackViews",
                    DistRestriction = (string)options["AccessControl"] == "LimitReaders"
                },
                Distributions = readers.Select(r => new { Email = r, Id = Guid.NewGuid(), Enabled = true }),
                OpenRecords = new object[0],
                Data = files.Count == 1 ? Convert.ToBase64String(files[0].Data) : null,
                Rpd = create ? Convert.ToBase64String(Encoding.UTF8.GetBytes(RpdPage(fileName, Field("description"), readers.ToArray(), files))) : null,
                RpdType = create ? "html" : null,
                Pages = (int?)null,
                Created = DateTime.UtcNow,
                Files = files.Select(f => f.FileName)
            });
            SharedDocuments.Add(record);
            Reply(context, 200, new { documentDto = record, token = (string)null, errorMessage = (string)null, isErrorResponse = false });
            return true;
        }

        /// <summary>
        /// The user named by the "id" claim of a bearer JWT signed with the shared key and not
        /// expired; null otherwise.
        /// </summary>
        private JObject UserOfJwt(string header)
        {
            string[] jwt = header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim().Split('.') : new string[0];
            if (jwt.Length != 3)
            {
                return null;
            }
            using (var hmac = new HMACSHA256(Encoding.ASCII.GetBytes(RDocsSigningKey)))
            {
                string signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(jwt[0] + "." + jwt[1]))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                if (signature != jwt[2])
                {
                    return null;
                }
            }
            string payload = jwt[1].Replace('-', '+').Replace('_', '/');
            var claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '='))));
            return (long?)claims["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? FindUser((string)claims["id"]) : null;
        }

        /// <summary>
        /// The generated RPD document: an HTML page naming the document and its readers, with each
        /// file embedded as a download link.
        /// </summary>
        private static string RpdPage(string name, string description, string[] readers, System.Collections.Generic.List<UploadedPart> files)
        {
            var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(name) + "</title></head><body>");
            html.Append("<h1>" + WebUtility.HtmlEncode(name) + "</h1><p>" + WebUtility.HtmlEncode(description ?? "") + "</p>");
            if (readers.Length > 0)
            {
                html.Append("<p>Readers: " + WebUtility.HtmlEncode(string.Join(", ", readers)) + "</p>");
            }
            foreach (var file in files)
            {
                html.Append("<p><a download=\"" + WebUtility.HtmlEncode(file.FileName) + "\" href=\"data:application/octet-stream;base64," + Convert.ToBase64String(file.Data) + "\">" + WebUtility.HtmlEncode(file.FileName) + "</a></p>");
            }
            return html.Append("</body></html>").ToString();
        }
    }
}
