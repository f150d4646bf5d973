// Stand-in for the Unity engine's WWW and WWWForm: real HTTP with HttpClient in the background; not Unity's code.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// One HTTP request run on a background task; a coroutine that yields it waits until it is done.
    /// When the setting WEB_STANDIN_URL is set, scheme, host and port of every request are replaced by it
    /// (path and query kept). Without it only 127.0.0.1/localhost are contacted; any other host fails
    /// with "Cannot resolve destination host", as on a device without a connection.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        static int inFlight;

        volatile bool done;
        string err;
        byte[] body;
        Texture2D tex;

        // Host side (not Unity API): the address the request was actually sent to (null if none was).
        public string SentTo { get; private set; }

        /// <summary>Host side (not Unity API): number of requests not answered yet.</summary>
        public static int InFlight { get { return Volatile.Read(ref inFlight); } }

        /// <summary>
        /// Host side (not Unity API): frames run much faster than real time, so a test waits here (outside any
        /// frame) until every request in flight is answered, then steps on. False when the timeout passed first.
        /// </summary>
        public static bool WaitForRequests(int timeoutMs = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (InFlight > 0)
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                {
                    return false;
                }
                Thread.Sleep(1);
            }
            return true;
        }

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Dictionary<string, string> h = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
            Interlocked.Increment(ref inFlight);
            Task.Run(() => Send(url, postData, h));
        }

        public string url { get; private set; }

        public bool isDone { get { return done; } }

        public override bool keepWaiting { get { return !done; } }

        public float progress { get { return done ? 1f : 0f; } }

        /// <summary>Null on a 2xx answer, else "code reason" or the failure's message.</summary>
        public string error { get { return done ? err : null; } }

        public byte[] bytes { get { return done && body != null ? body : new byte[0]; } }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        /// <summary>A texture sized from the downloaded image; null until done.</summary>
        public Texture2D texture
        {
            get
            {
                if (!done)
                {
                    return null;
                }
                if (tex == null)
                {
                    tex = Texture2D.FromImageBytes(body);
                }
                return tex;
            }
        }

        async Task Send(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                Uri target = Redirect(new Uri(address));
                if (target == null)
                {
                    err = "Cannot resolve destination host";
                    return;
                }
                SentTo = target.ToString();
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
                string contentType = "application/x-www-form-urlencoded";
                foreach (KeyValuePair<string, string> pair in headers)
                {
                    if (string.Equals(pair.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        contentType = pair.Value;
                    }
                    else
                    {
                        request.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                    }
                }
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                }
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        err = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            finally
            {
                done = true;
                Interlocked.Decrement(ref inFlight);
            }
        }

        static Uri Redirect(Uri original)
        {
            string standin = Environment.GetEnvironmentVariable("WEB_STANDIN_URL");
            if (string.IsNullOrEmpty(standin))
            {
                bool local = original.Host == "127.0.0.1" || original.Host == "localhost";
                return local ? original : null;
            }
            Uri baseUri = new Uri(standin);
            UriBuilder b = new UriBuilder(original);
            b.Scheme = baseUri.Scheme;
            b.Host = baseUri.Host;
            b.Port = baseUri.Port;
            return b.Uri;
        }
    }

    /// <summary>Form fields sent as application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in fields)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('&');
                    }
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = "application/x-www-form-urlencoded";
                return h;
            }
        }
    }
}
