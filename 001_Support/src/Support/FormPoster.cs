/*
 * Builds a URL-encoded form body field by field and sends it in one request, returning the
 * response text.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Text;

namespace Support
{
    /// <summary>
    /// Collects form fields and posts them URL-encoded to a web address.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class FormPoster
    {
        private string postData = "";

        public void AddField(string name, string value) {
            // A separator goes in only between pairs, so the first field has none.
            if (!string.IsNullOrEmpty(postData))
                postData += StringTable.GetString(2964);

            // Both name and value are URL encoded, so separator characters inside them cannot
            // split a pair.
            postData = postData + WebUtility.UrlEncode(name) + StringTable.GetString(2962) + WebUtility.UrlEncode(value);
        }

        public string Post(string url) {
            // Content length is the UTF-8 byte count, not the character count.
            byte[] data = Encoding.UTF8.GetBytes(postData);

            WebRequest request = WebRequest.Create(url);
            request.Method = StringTable.GetString(2960);
            request.ContentType = StringTable.GetString(2971);
            request.ContentLength = data.Length;

            // The request stream is closed before GetResponse, so the body is complete when the
            // request is sent.
            using (Stream requestStream = request.GetRequestStream()) {
                requestStream.Write(data, 0, data.Length);
            }

            using (WebResponse response = request.GetResponse())
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(responseStream)) {
                return reader.ReadToEnd();
            }
        }
    }
}
