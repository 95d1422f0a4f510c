/*
 * A base for clients that talk to one HTTP server at a fixed base address, built from an IP
 * address, a port and an API path. It owns a single HttpClient and offers blocking GET and POST
 * helpers. The POST helpers send plain text or Newtonsoft.Json output, and the helpers throw on a
 * non-success status. Derived classes add default headers and build request URIs from BaseUri, and
 * disposal releases the HttpClient through the usual dispose pattern.
 */
using System;
using System.Net.Http;
using System.Text;
using UserException = Support.ReportDisabledException;

namespace App.Contracts
{
    internal abstract class ServiceClientBase : IDisposable
    {
        private HttpClient mClient;
        private string mApiBaseUri;

        protected bool isDisposed;

        public ServiceClientBase(string host, string port, string apiUri)
        {
            mClient = new HttpClient();
            mApiBaseUri = GetApiBaseUri(host, port, apiUri);
        }

        protected HttpClient Client
        {
            get
            {
                return mClient;
            }
        }

        protected string BaseUri
        {
            get
            {
                return mApiBaseUri;
            }
        }

        #region Protected helper methods

        /// <summary>
        /// Default headers apply to every later request sent by this instance, not just the next
        /// one.
        /// </summary>
        protected void AddHeader(string variable, string value)
        {
            mClient.DefaultRequestHeaders.Add(variable, value);
        }

        protected HttpResponseMessage GetResponse(Uri uri)
        {
            // Blocks on the async call with .Result. A non-success status raises
            // HttpRequestException from EnsureSuccessStatusCode, while transport failures arrive
            // wrapped in AggregateException.
            var response = mClient.GetAsync(uri).Result;
            response.EnsureSuccessStatusCode();
            return response;
        }

        protected void PostText(Uri uri, string postJson)
        {
            // StringContent built from a string alone is labelled text/plain, unlike the JSON
            // helpers below.
            var message = new HttpRequestMessage()
            {
                Method = HttpMethod.Post,
                Content = new StringContent(postJson),
                RequestUri = uri,
            };
            Client.SendAsync(message).Result.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// T0 is the request body type, which is serialized to JSON; T is the type the response
        /// body is deserialized into.
        /// </summary>
        protected T PostJsonAndReceive<T0, T>(Uri uri, T0 generic)
        {
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(generic);
            var message = new HttpRequestMessage()
            {
                Method = HttpMethod.Post,
                Content = new StringContent(json, Encoding.UTF8, "application/json"),
                RequestUri = uri,
            };
            var responseMessage = Client.SendAsync(message).Result;
            responseMessage.EnsureSuccessStatusCode();
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(responseMessage.Content.ReadAsStringAsync().Result);
        }

        protected void PostJson<T0>(Uri uri, T0 generic)
        {
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(generic);
            var message = new HttpRequestMessage()
            {
                Method = HttpMethod.Post,
                Content = new StringContent(json, Encoding.UTF8, "application/json"),
                RequestUri = uri,
            };
            Client.SendAsync(message).Result.EnsureSuccessStatusCode();
        }

        #endregion

        private string GetApiBaseUri(string host, string port, string apiUri)
        {
            int intPort;
            if (!int.TryParse(port, out intPort))
            {
                throw new UserException(Resources.ERR_INVALID_HTTP_PORT + port);
            }

            return Resources.HTTP_SCHEME + GetValidSyncServerHost(host) + ':' + port.ToString() + '/' + apiUri + '/';
        }

        /// <summary>
        /// Only IP address literals are accepted and host names are rejected. The parsed address's
        /// ToString form is what ends up in the URI.
        /// </summary>
        private string GetValidSyncServerHost(string serverNameOrIP)
        {
            System.Net.IPAddress serverIP;
            if (!System.Net.IPAddress.TryParse(serverNameOrIP, out serverIP))
            {
                throw new UserException(Resources.ERR_INVALID_SYNC_HOST + serverNameOrIP);
            }
            return serverIP.ToString();
        }

        #region IDisposable Support

        /// <summary>
        /// isDisposed makes repeated calls harmless. The HttpClient is released only when disposing
        /// is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    mClient.Dispose();
                }

                isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
