/*
 * Plain data shapes with no logic: the body posted to ask for a password reset, and two reply
 * envelopes. One envelope carries its status code as text and the other as an HttpStatusCode.
 */
using System.Collections.Generic;
using System.Net;

namespace BradeLix.PInvokeRestAPI.Models.RCS
{
    public class ForgotPasswordModel
    {
        public string UserEmailAddress { get; set; }
        public string FromEmailAddress { get; set; }
        public string CallbackUrl { get; set; }
    }

    public class RestResponseMessage
    {
        public string Status { get; set; }

        public string StatusCode { get; set; }

        public string StatusText { get; set; }

        /// <summary>
        /// Both lists stay null unless something sets them, because no member here has a default.
        /// </summary>
        public List<Messages> Message { get; set; }

        public List<ResultContents> ResultContent { get; set; }
    }

    public class ResultContents
    {
        public string Code { get; set; }

        public string Description { get; set; }
    }


    public class Messages
    {
        public string Message { get; set; }

        public string MessageId { get; set; }
    }

    public class ResponseMessage
    {
        public HttpStatusCode StatusCode { get; set; }

        public string StatusMessage { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Typed as object, so any payload shape fits, and callers must cast or re-parse it.
        /// </summary>
        public object data { get; set; }
    }
}
