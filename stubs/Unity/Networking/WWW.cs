// Stand-in for Unity (legacy WWW): a real HTTP GET done at once in the constructor (5 s timeout); a coroutine that
// yields it waits until the next frame, as a download takes at least one. error is the exception message or
// "<code> <reason>" for non-2xx.
using System;
using System.Net.Http;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public WWW(string url)
        {
            try
            {
                using HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
                text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                text = "";
                error = e.Message;
            }
        }

        public string text { get; }

        public string error { get; }

        private readonly int frame = Time.frameCount;

        public override bool keepWaiting => Time.frameCount == frame;
    }
}
