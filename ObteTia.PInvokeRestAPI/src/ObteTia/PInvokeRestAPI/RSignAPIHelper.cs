using Newtonsoft.Json;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Helpers;
using ObteTia.PInvokeRestAPI.Models.RSign;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace ObteTia.PInvokeRestAPI
{
    /// <summary>
    /// Calls to the signing service. Each call sends the user's token in the AuthToken header, as
    /// the download service does.
    /// </summary>
    public partial class RSignAPIHelper
    {
        /// <summary>
        /// As in RCSAPIHelper, each new instance replaces the log path and level for every instance.
        /// </summary>
        public static string logPath = Path.Combine(Path.GetTempPath(), "MinoZo.APIPrintDriverApplication.txt");
        public static APILogLevels logLevel = APILogLevels.DEBUG;
        public RSignAPIHelper(string LogPathName, APILogLevels loglevel)
        {
            logPath = LogPathName;
            logLevel = loglevel;
        }

        private static HttpClient NewClient(string token)
        {
            var client = new HttpClient { BaseAddress = new Uri(APICommonHelper.GetRSignLink()) };
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("AuthToken", token);
            return client;
        }

        /// <summary>
        /// Posts the body as JSON and parses the reply, whatever its HTTP status.
        /// </summary>
        private static T Post<T>(string endpoint, object body, string token)
        {
            using (var client = NewClient(token))
            {
                var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                var response = client.PostAsync(endpoint, content).Result;
                return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
            }
        }

        private static T Get<T>(string endpoint, string token)
        {
            using (var client = NewClient(token))
            {
                var response = client.GetAsync(endpoint).Result;
                return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// The user's storage settings, as the download service reads them.
        /// </summary>
        public APIResponseStorageSettings GetUserStorageSettings(string email, string token)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "GetUserStorageSettings is called", "RSignAPIHelper.cs", "GetUserStorageSettings");
            return Get<APIResponseStorageSettings>(APIConstants.Endpoint.RSign.Storage.GetUserStorageSettings + email + "/False", token);
        }

        /// <summary>
        /// Registers the folder as the user's default Local storage; settings the user already has
        /// are kept.
        /// </summary>
        public APIResponseStorageSettings SaveDefaultUserStorageSettings(string email, string storagePath, string token)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "SaveDefaultUserStorageSettings is called for " + storagePath, "RSignAPIHelper.cs", "SaveDefaultUserStorageSettings");
            var request = new UserStorageSettingsRequest
            {
                EmailAddress = email,
                StorageSettings = new StorageSettings
                {
                    EnableDownload = true,
                    Frequency = 24,
                    StorageOptions = new List<StorageOptions> { new StorageOptions { StorageType = "Local", StoragePath = storagePath } }
                }
            };
            return Post<APIResponseStorageSettings>(APIConstants.Endpoint.RSign.Storage.SaveDefaultUserStorageSettings, request, token);
        }

        /// <summary>
        /// Saves the user's storage settings: new ones (StorageSettingId 0) are added, saved ones
        /// are updated.
        /// </summary>
        public APIResponseStorageSettings SaveUserStorageSettings(string email, StorageSettings storageSettings, string token)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "SaveUserStorageSettings is called", "RSignAPIHelper.cs", "SaveUserStorageSettings");
            string endpoint = storageSettings.StorageSettingId > 0 ? APIConstants.Endpoint.RSign.Storage.UpdateUserStorageSetting : APIConstants.Endpoint.RSign.Storage.SaveUserStorageSettingDetails;
            return Post<APIResponseStorageSettings>(endpoint, new UserStorageSettingsRequest { EmailAddress = email, StorageSettings = storageSettings }, token);
        }
    }
}
