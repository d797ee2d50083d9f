using Newtonsoft.Json;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Helpers;
using ObteTia.PInvokeRestAPI.Models.RMail;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace ObteTia.PInvokeRestAPI
{
    /// <summary>
    /// Calls the mail service (RMail): uploads the documents, then sends the message that names them.
    /// </summary>
    public class RMailAPIHelper
    {
        /// <summary>
        /// Static like RCSAPIHelper's, so each new instance replaces the log path and level.
        /// </summary>
        public static string logPath = Path.Combine(Path.GetTempPath(), "MinoZo.APIPrintDriverApplication.txt");
        public static APILogLevels logLevel = APILogLevels.DEBUG;

        public RMailAPIHelper(string LogPathName, APILogLevels loglevel)
        {
            logPath = LogPathName;
            logLevel = loglevel;
        }

        /// <summary>
        /// Uploads one file as a multipart part named by a new id, and returns that id for the
        /// message's document list; throws when the service does not accept it.
        /// </summary>
        public string UploadDocument(string token, string fileName, byte[] file)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "UploadDocument is called for " + fileName, "RMailAPIHelper.cs", "UploadDocument");
            string documentId = Guid.NewGuid().ToString("N");
            var parameters = new Dictionary<string, object>
            {
                { documentId, new FileParameter { File = file, FileName = fileName, ContentType = "application/octet-stream" } }
            };
            using (var response = FormUpload.MultipartFormPost(APICommonHelper.GetRMailLink() + APIConstants.Endpoint.RMail.UploadDocument, "RApp", parameters, "Authorization", "bearer " + token))
            {
                if (response == null || response.StatusCode != HttpStatusCode.OK)
                {
                    new APILogger(logPath, logLevel).Log(APILogLevels.ERROR, "Upload failed for " + fileName, "RMailAPIHelper.cs", "UploadDocument");
                    throw new Exception("The document " + fileName + " could not be uploaded.");
                }
            }
            return documentId;
        }

        /// <summary>
        /// Sends the message with the user's bearer token. The HTTP status is not checked: the
        /// caller reads StatusCode and Message from the parsed body.
        /// </summary>
        public RMailSendResponse SendToRMail(string token, RMailSendRequest request)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "SendToRMail is called", "RMailAPIHelper.cs", "SendToRMail");
            using (var client = new HttpClient { BaseAddress = new Uri(APICommonHelper.GetRMailLink()) })
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "bearer " + token);
                StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                var responseText = client.PostAsync(APIConstants.Endpoint.RMail.SendToRMail, content).Result.Content.ReadAsStringAsync().Result;
                new APILogger(logPath, logLevel).Log(APILogLevels.DEBUG, "Response : " + responseText, "RMailAPIHelper.cs", "SendToRMail");
                return JsonConvert.DeserializeObject<RMailSendResponse>(responseText);
            }
        }
    }
}
