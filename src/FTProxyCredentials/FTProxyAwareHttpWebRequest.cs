using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace FTProxyCredentials
{
    /// <summary>
    /// An HTTP request through the system's proxy. The request body is sent when the response is
    /// first asked for; later calls of GetResponse give that same response.
    /// </summary>
    public class FTProxyAwareHttpWebRequest
    {
        private readonly HttpWebRequest request;
        private WebResponse response;

        private FTProxyAwareHttpWebRequest(HttpWebRequest request)
        {
            this.request = request;
        }

        /// <summary>
        /// registryKeyPath and proxyDialogTexts serve the proxy credentials dialog, which needs
        /// a proxy that asks for them.
        /// </summary>
        public static FTProxyAwareHttpWebRequest Create(string url, string registryKeyPath, ProxyDialogTexts proxyDialogTexts)
        {
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            if (request == null)
                return null;
            request.Proxy = WebRequest.GetSystemWebProxy();
            return new FTProxyAwareHttpWebRequest(request);
        }

        public string Method
        {
            get { return request.Method; }
            set { request.Method = value; }
        }

        public string ContentType
        {
            get { return request.ContentType; }
            set { request.ContentType = value; }
        }

        /// <summary>Milliseconds.</summary>
        public int Timeout
        {
            get { return request.Timeout; }
            set { request.Timeout = request.ReadWriteTimeout = value; }
        }

        public IWin32Window ParentForm { get; set; }

        public string RequestBody { get; set; }

        public WebResponse GetResponse()
        {
            if (response == null)
            {
                if (RequestBody != null)
                {
                    byte[] body = Encoding.UTF8.GetBytes(RequestBody);
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                response = request.GetResponse();
            }
            return response;
        }
    }
}
