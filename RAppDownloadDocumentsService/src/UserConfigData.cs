/*
 * Contents of RAppConfig.json: the server selector, the user token and the email address.
 */
namespace RAppDownloadDocumentsService
{
    public class UserConfigData
    {

        public int Server { get; set; }
        public string UserToken { get; set; }
        public string UserEmailAddress { get; set; }


    }
}
