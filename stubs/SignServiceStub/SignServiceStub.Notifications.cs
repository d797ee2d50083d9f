// Part of the SignServiceStub stand-in: the notification (action item) API of RSign, RMail and RDocs.
using System.Net;

namespace Stubs.SignService
{
    public partial class SignServiceStub
    {
        /// <summary>
        /// Answers the request when it is one of this part's endpoints; false leaves it to the others.
        /// </summary>
        private bool HandleNotifications(HttpListenerContext context, string path, byte[] body)
        {
            return false;
        }
    }
}
