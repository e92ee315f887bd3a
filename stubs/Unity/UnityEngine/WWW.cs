// Stand-in for the engine's WWW and WWWForm: a real HTTP POST of the form, sent when the WWW is
// made, through the machine's default proxy setting (HTTP_PROXY).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;
        string _text, _error;

        public WWW(string url, WWWForm form)
        {
            task = Send(url, form);
        }

        async Task Send(string url, WWWForm form)
        {
            try
            {
                using (var reply = await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false))
                {
                    string body = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (reply.IsSuccessStatusCode) _text = body;
                    else _error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public string text { get { task.Wait(); return _text ?? ""; } }
        public string error { get { task.Wait(); return _error; } }
        /// <summary>
        /// Does nothing here, so the request runs on; Unity's Dispose aborts a download still in
        /// progress.
        /// </summary>
        public void Dispose() { }
    }
}
