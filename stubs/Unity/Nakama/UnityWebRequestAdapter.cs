// Stand-in for Nakama's Unity SDK HTTP adapter (Nakama.UnityWebRequestAdapter), handing on to the package's HttpRequestAdapter.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Nakama
{
    public sealed class UnityWebRequestAdapter : IHttpAdapter
    {
        private static readonly UnityWebRequestAdapter instance = new UnityWebRequestAdapter();
        private readonly IHttpAdapter inner = new HttpRequestAdapter(new HttpClient());

        private UnityWebRequestAdapter()
        {
        }

        public static IHttpAdapter Instance
        {
            get { return instance; }
        }

        public ILogger Logger
        {
            get { return inner.Logger; }
            set { inner.Logger = value; }
        }

        public TransientExceptionDelegate TransientExceptionDelegate
        {
            get { return inner.TransientExceptionDelegate; }
        }

        public Task<string> SendAsync(string method, Uri uri, IDictionary<string, string> headers, byte[] body,
            int timeoutSec, CancellationToken? cancellationToken)
        {
            return inner.SendAsync(method, uri, headers, body, timeoutSec, cancellationToken);
        }
    }
}
