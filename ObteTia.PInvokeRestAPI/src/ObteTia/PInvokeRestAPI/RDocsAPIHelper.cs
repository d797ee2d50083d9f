using BradeLix.PInvokeRestAPI.Helpers;
using BradeLix.PInvokeRestAPI.Models.RDocs;
using Newtonsoft.Json;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Helpers;
using ObteTia.PInvokeRestAPI.Models.RMail;
using System;
using System.Collections.Generic;
using System.IO;

namespace ObteTia.PInvokeRestAPI
{
    /// <summary>
    /// Calls to the document service. The user is authenticated by a bearer JWT that TokenHelper
    /// makes for the user's id, so no password is needed.
    /// </summary>
    public class RDocsAPIHelper
    {
        /// <summary>
        /// As in RCSAPIHelper, each new instance replaces the log path and level for every instance.
        /// </summary>
        public static string logPath = Path.Combine(Path.GetTempPath(), "MinoZo.APIPrintDriverApplication.txt");
        public static APILogLevels logLevel = APILogLevels.DEBUG;
        public RDocsAPIHelper(string LogPathName, APILogLevels loglevel)
        {
            logPath = LogPathName;
            logLevel = loglevel;
        }

        /// <summary>
        /// Shares the files as one document: the model goes as JSON in the "document" field, the
        /// files as "file" parts and the mode ("send" or "create") in the "type" field. For
        /// "create" the answer's documentDto.Rpd holds the generated document (base64). A failed
        /// call gives isErrorResponse with errorMessage.
        /// </summary>
        public RDocResp SendDocument(object document, string description, IEnumerable<string> filePaths, string userId, string type)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "SendDocument is called with type " + type, "RDocsAPIHelper.cs", "SendDocument");
            var parameters = new Dictionary<string, object>
            {
                { "type", type },
                { "description", description },
                { "document", JsonConvert.SerializeObject(document) }
            };
            int index = 0;
            foreach (string filePath in filePaths)
            {
                parameters.Add("file" + index++, new FileParameter { File = File.ReadAllBytes(filePath), FileName = Path.GetFileName(filePath) });
            }
            using (var response = FormUpload.MultipartFormPost(new Uri(new Uri(APICommonHelper.GetRDocLink()), APIConstants.Endpoint.RDOCS.Send).ToString(), "RApp", parameters, "Authorization", "Bearer " + TokenHelper.GenerateToken(userId)))
            {
                if (response == null)
                {
                    new APILogger(logPath, logLevel).Log(APILogLevels.ERROR, "No answer from the document service", "RDocsAPIHelper.cs", "SendDocument");
                    return new RDocResp { isErrorResponse = true, errorMessage = "No answer from the document service." };
                }
                var result = JsonConvert.DeserializeObject<RDocResp>(new StreamReader(response.GetResponseStream()).ReadToEnd());
                if (result?.isErrorResponse == true)
                {
                    new APILogger(logPath, logLevel).Log(APILogLevels.ERROR, result.errorMessage, "RDocsAPIHelper.cs", "SendDocument");
                }
                return result;
            }
        }
    }
}
