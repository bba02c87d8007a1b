// Stands in for the Unity engine: WWW and WWWForm (a real HTTP request on a background task).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        volatile bool finished;
        byte[] data;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            // Requests go to the host named by the setting GAME_WWW_HOST, this machine by default:
            // no run calls the fixed address a script names.
            Uri target = new UriBuilder(url) { Host = Environment.GetEnvironmentVariable("GAME_WWW_HOST") ?? "127.0.0.1" }.Uri;
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = form == null
                        ? await client.GetAsync(target)
                        : await client.PostAsync(target, new FormUrlEncodedContent(form.fields));
                    data = await response.Content.ReadAsByteArrayAsync();
                }
                catch (Exception)
                {
                    data = new byte[0];
                }
                finally { finished = true; }
            });
        }

        public bool isDone { get { return finished; } }
        public byte[] bytes { get { return finished ? data : new byte[0]; } }
        public string text { get { return finished && data != null ? Encoding.UTF8.GetString(data) : ""; } }

        /// <summary>A texture sized from the downloaded PNG header (0 x 0 when not a PNG).</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(0, 0);
                byte[] b = bytes;
                if (b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                {
                    t.width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                    t.height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                }
                return t;
            }
        }

        public void Dispose() { }
    }
}
