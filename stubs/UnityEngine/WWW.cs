// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through System.Net.Http; `yield return www` waits for the reply.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Task request;
        private string body, failure;
        private Texture2D blankTexture;

        public WWW(string url)
        {
            request = Task.Run(() => Send(() => client.GetAsync(url)));
        }

        public WWW(string url, WWWForm form)
        {
            request = Task.Run(() => Send(() => client.PostAsync(url, new FormUrlEncodedContent(form.fields))));
        }

        private async Task Send(Func<Task<HttpResponseMessage>> send)
        {
            try
            {
                using (HttpResponseMessage response = await send())
                {
                    body = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }

        public bool isDone { get { return request.IsCompleted; } }

        // The frame that checks a request waits for it (up to 30 s), so a request always ends within
        // the frame after it starts and game time does not run ahead of the reply.
        public override bool keepWaiting
        {
            get
            {
                request.Wait(TimeSpan.FromSeconds(30));
                return !request.IsCompleted;
            }
        }

        // Null unless the request failed or the status is not 2xx.
        public string error { get { return isDone ? failure : null; } }
        public string text { get { return isDone ? body ?? "" : ""; } }
        public Texture2D texture { get { return blankTexture ?? (blankTexture = new Texture2D()); } }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }
}
