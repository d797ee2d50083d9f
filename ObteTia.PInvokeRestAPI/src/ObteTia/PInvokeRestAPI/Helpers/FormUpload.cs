/*
 * Builds a multipart/form-data body in memory and posts it with HttpWebRequest, adding one header
 * chosen by the caller. MultipartFormPost makes a random boundary, GetMultipartFormData writes
 * every parameter as a part, and PostForm sends the bytes and hands back the response. Tracing
 * goes to a file in the temp folder through a fresh APILogger per call, which also creates the
 * dated log file if it is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Models.RMail;

namespace ObteTia.PInvokeRestAPI.Helpers
{
    public static class FormUpload
    {
        public static APILogger Logger;

        /// <summary>
        /// logPath and logLevel are public and static, so a change applies to every later call in
        /// the process.
        /// </summary>
        public static string logPath = Path.Combine(Path.GetTempPath(), "MinoZo.APIPrintDriverApplication.txt");
        public static APILogLevels logLevel = APILogLevels.DEBUG;

        public static HttpWebResponse MultipartFormPost(string postUrl, string userAgent, Dictionary<string, object> postParameters, string headerkey, string headervalue)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "Executing MultipartFormPost method");
            // Format N gives 32 hex digits with no hyphens, so the boundary is ten dashes followed
            // by those digits, new for each request.
            string formDataBoundary = string.Format("----------{0:N}", Guid.NewGuid());
            string contentType = "multipart/form-data; boundary=" + formDataBoundary;
            byte[] formData = GetMultipartFormData(postParameters, formDataBoundary);
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "Calling PostForm api");
            return PostForm(postUrl, userAgent, contentType, formData, headerkey, headervalue);
        }


        #region Private Methods

        private static HttpWebResponse PostForm(string postUrl, string userAgent, string contentType, byte[] formData, string headerkey, string headervalue)
        {
            try
            {
                new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "Executing PostForm api");

                // WebRequest.Create returns an HttpWebRequest only for http and https addresses;
                // any other scheme ends in the general catch and a null return.
                if (!(WebRequest.Create(postUrl) is HttpWebRequest request))
                {
                    throw new NullReferenceException("request is not a http request");
                }

                // Set up the request properties.
                request.Method = "POST";
                request.ContentType = contentType;
                request.CookieContainer = new CookieContainer();
                // ContentLength must equal the bytes written below; the whole body is already in
                // formData, so it is known before sending.
                request.ContentLength = formData.Length;
                request.Headers.Add(headerkey, headervalue);

                // Send the form data to the request.
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(formData, 0, formData.Length);
                    requestStream.Close();
                }

                // The caller owns the returned response and has to dispose it.
                return request.GetResponse() as HttpWebResponse;
            }
            catch (WebException ex)
            {
                new APILogger(logPath, logLevel).Log(APILogLevels.ERROR, ex.Message);
                // A WebException for an HTTP error status still carries the server's response, so
                // the caller gets it with its status code; when no response came, as on a
                // connection failure, this is null.
                return ex.Response as HttpWebResponse;
            }
            catch (Exception ex)
            {
                new APILogger(logPath, logLevel).Log(APILogLevels.ERROR, ex.Message);
                return null;
            }
        }

        private static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "Executing GetMultipartFormData method");
            Stream formDataStream = new MemoryStream();
            bool needsCRLF = false;

            // Example with a text part a=1 then a file part f: --B, the a header, a blank line, 1,
            // CRLF, --B, the f header with Content-Type, a blank line, the file bytes, then CRLF
            // --B-- CRLF; the CRLF written before each later part ends the previous part's data.
            foreach (var param in postParameters)
            {
                // Add a CRLF between parameters so that multiple parameters can be added.
                // Skip it on the first parameter, add it to subsequent parameters.
                if (needsCRLF)
                    formDataStream.Write(encoding.GetBytes("\r\n"), 0, encoding.GetByteCount("\r\n"));

                needsCRLF = true;

                if (param.Value is FileParameter)
                {
                    // A file part falls back to the key as its file name and to
                    // application/octet-stream as its type; File must not be null, since its
                    // Length is read, and this method catches nothing, so the exception would
                    // reach the MultipartFormPost caller.
                    FileParameter fileToUpload = (FileParameter)param.Value;

                    // Add just the first part of this param, since we will write the file data directly to the Stream
                    string header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n",
                        boundary,
                        param.Key,
                        fileToUpload.FileName ?? param.Key,
                        fileToUpload.ContentType ?? "application/octet-stream");

                    formDataStream.Write(encoding.GetBytes(header), 0, encoding.GetByteCount(header));

                    // Write the file data directly to the Stream, rather than serializing it to a string.
                    formDataStream.Write(fileToUpload.File, 0, fileToUpload.File.Length);
                }
                else
                {
                    // Any other value goes through string.Format, so it is written as its ToString
                    // text and a null value as nothing.
                    string postData = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}",
                        boundary,
                        param.Key,
                        param.Value);

                    formDataStream.Write(encoding.GetBytes(postData), 0, encoding.GetByteCount(postData));
                }
            }

            // Add the end of the request.  Start with a newline
            string footer = "\r\n--" + boundary + "--\r\n";
            formDataStream.Write(encoding.GetBytes(footer), 0, encoding.GetByteCount(footer));

            // Dump the Stream into a byte[]
            formDataStream.Position = 0;
            byte[] formData = new byte[formDataStream.Length];
            formDataStream.Read(formData, 0, formData.Length);
            formDataStream.Close();
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "returning from GetMultipartFormData method");
            return formData;
        }

        #endregion

        /// <summary>
        /// Static initializers all run before any method here executes, so declaring this field
        /// last does not matter.
        /// </summary>
        private static readonly Encoding encoding = Encoding.UTF8;
    }
}
