/*
 * Reply to the storage-settings request: status, messages, the user's StorageSettings, and the
 * document count RApp uses to size its download rounds.
 */
using Newtonsoft.Json;
using System.Net;

namespace ObteTia.PInvokeRestAPI.Models.RSign
{
    public class APIResponseStorageSettings
    {
        public HttpStatusCode StatusCode { get; set; }
        public string StatusMessage { get; set; }
        public string Message { get; set; }

        public StorageSettings StorageSettings { get; set; }

        public int RSignDownloadDocumentsCount { get; set; }


    }


}
