// Part of the SignServiceStub stand-in: the signing service's template and rule API and its sends (RSign).
using System.Net;

namespace Stubs.SignService
{
    public partial class SignServiceStub
    {
        /// <summary>
        /// Answers the request when it is one of this part's endpoints; false leaves it to the others.
        /// </summary>
        private bool HandleRSign(HttpListenerContext context, string path, byte[] body)
        {
            return false;
        }
    }
}
