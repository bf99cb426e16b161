// Stand-in for Unity's WWW, WWWForm and NetworkReachability: real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<string> request;
        private string failure;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            request = Send(url, form);
        }

        private async Task<string> Send(string url, WWWForm form)
        {
            try
            {
                using (HttpResponseMessage r = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields)))
                {
                    string body = await r.Content.ReadAsStringAsync();
                    if (!r.IsSuccessStatusCode)
                        failure = (int)r.StatusCode + " " + r.ReasonPhrase;
                    return body;
                }
            }
            catch (Exception ex)
            {
                failure = ex.Message;
                return "";
            }
        }

        // Waits up to 100 ms of real time, so game time does not race ahead of the network.
        public bool isDone => request.Wait(100);
        /// <summary>
        /// Each frame's check can stall the caller up to 100 ms while the request runs, whereas
        /// Unity's WWW reports isDone at once without blocking.
        /// </summary>
        public override bool keepWaiting => !isDone;
        public string text => request.Result;
        public string error { get { request.Wait(); return failure; } }
    }
}
