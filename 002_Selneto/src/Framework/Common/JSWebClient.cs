using System;
using System.Net;

namespace Selneto.Framework.Common
{
    /// <summary>
    /// A WebClient whose requests give up after the timeout passed to the constructor.
    /// </summary>
    public class JSWebClient : WebClient
    {
        private readonly int _TimeoutInMilliSeconds;

        public JSWebClient(int sTimeoutInMilliSeconds)
        {
            _TimeoutInMilliSeconds = sTimeoutInMilliSeconds;
        }

        protected override WebRequest GetWebRequest(Uri sAddress)
        {
            WebRequest lWebRequest = base.GetWebRequest(sAddress);
            lWebRequest.Timeout = _TimeoutInMilliSeconds;
            return lWebRequest;
        }
    }
}
