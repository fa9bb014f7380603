// Stand-in of the game's servers: one HTTP request as the services read it. Plain replacement so the game's code runs here.
using System.Collections.Specialized;
using System.Net;

namespace CAcid.Servers
{
    public class HttpRequestData
    {
        public string Method;
        /// <summary>
        /// Path below the service's base path, without the query string.
        /// </summary>
        public string Path;
        public NameValueCollection Query;
        public string Body;
        public IPEndPoint Remote;
        public IPEndPoint Local;
    }
}
