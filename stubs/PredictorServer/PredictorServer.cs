// Stand-in for the remote word-prediction service that GlobalSettings.PredictiveURL points at
// (client: src/PredictiveAPI.cs), which cannot be had. It listens on 127.0.0.1 and answers
// POST predict {text, pattern} with {predict: [10 words]}: the words it has seen most often after
// the text's last word (starting with pattern), padded with "" to 10. POST select {text, choices,
// selection} counts selection after the text's last word. Counts live in memory only.
// Run: dotnet run --project stubs/PredictorServer [-- http://127.0.0.1:5005/]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;

namespace PredictorServer
{
    public class Predictor
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, Dictionary<string, int>> _after = new Dictionary<string, Dictionary<string, int>>();

        public Predictor(string prefix)
        {
            _listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext c;
                try { c = _listener.GetContext(); } catch (Exception) { return; }
                try { Answer(c); } catch (Exception e) { Console.Error.WriteLine(e.Message); c.Response.StatusCode = 400; }
                c.Response.Close();
            }
        }

        void Answer(HttpListenerContext c)
        {
            JsonElement q = JsonDocument.Parse(c.Request.InputStream).RootElement;
            string last = LastWord(q.GetProperty("text").GetString());
            string path = c.Request.Url.AbsolutePath;
            object reply;
            lock (_after)
            {
                if (!_after.TryGetValue(last, out Dictionary<string, int> seen))
                    _after[last] = seen = new Dictionary<string, int>();
                if (path.EndsWith("/select"))
                {
                    string word = q.GetProperty("selection").GetString();
                    seen[word] = seen.GetValueOrDefault(word) + 1;
                    reply = new { };
                }
                else if (path.EndsWith("/predict"))
                {
                    string pattern = q.TryGetProperty("pattern", out JsonElement p) ? p.GetString() ?? "" : "";
                    reply = new
                    {
                        predict = seen.Where(w => w.Key.StartsWith(pattern, StringComparison.OrdinalIgnoreCase))
                            .OrderByDescending(w => w.Value).ThenBy(w => w.Key).Select(w => w.Key)
                            .Concat(Enumerable.Repeat("", 10)).Take(10).ToArray()
                    };
                }
                else { c.Response.StatusCode = 404; return; }
            }
            c.Response.ContentType = "application/json";
            byte[] body = JsonSerializer.SerializeToUtf8Bytes(reply);
            c.Response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// The last space-separated word, lower case, without closing punctuation: "I feel Good."
        /// gives "good"; an empty text gives "".
        /// </summary>
        static string LastWord(string text)
        {
            string[] words = (text ?? "").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            return words.Length == 0 ? "" : words[words.Length - 1].Trim('.', ',', ';', ':', '!', '?').ToLowerInvariant();
        }

        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5005/";
            new Predictor(prefix).Start();
            Console.WriteLine("Predictor listening on " + prefix + " (set PredictiveURL to it); Ctrl+C stops.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
