/*
 * Calls a JSON prediction service at GazeSettings.Global.PredictiveURL. Predict posts the typed
 * text and a pattern to the "predict" endpoint and returns the suggested words, and Select posts
 * the chosen word with its alternatives to "select". Each call builds and disposes its own
 * HttpClient and blocks on .Result until the reply arrives. EnsureSuccessStatusCode throws
 * HttpRequestException on a non-success status, and nothing here catches it, so failures reach the
 * caller.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;


namespace GazeSpeaker
{
    public static class PredictiveAPI
    {
        static HttpClient client = new HttpClient();

        /// <summary>
        /// Property names serialize as they are into the JSON body, so renaming them changes the
        /// request the service receives.
        /// </summary>
        public class Query
        {
            public string text { get; set; }

            public string pattern { get; set; }
        }

        public class Selection
        {
            public string text { get; set; }
            public List<string> choices { get; set; }
            public string selection { get; set; }
        }

        public class Prediction
        {
            public string[] predict { get; set; }
        }


        public static string[] Predict(string text, string pattern)
        {          
            string[] predict;
            using (HttpClient client = new HttpClient())
            {
                // "predict" resolves relative to this base, so a base URL without a trailing slash
                // has its last path segment replaced.
                client.BaseAddress = new Uri(GazeSettings.Global.PredictiveURL);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                Query query = new Query { text = text , pattern = pattern};
                HttpResponseMessage response = client.PostAsJsonAsync("predict", query).Result;
                response.EnsureSuccessStatusCode();
                Prediction prediction = response.Content.ReadAsAsync<Prediction>().Result;
                // Returns at most 10 entries: a shorter reply, or none, gives only the words it holds.
                predict = new string[Math.Min(10, prediction == null || prediction.predict == null ? 0 : prediction.predict.Length)];
                for (int i = 0; i < predict.Length; i++)
                {
                    System.Console.WriteLine(prediction.predict[i]);
                    predict[i] = prediction.predict[i];
                }
              
            }
            return predict;
        }

        public static void Select(string text, List<string> choices, string selection)
        {
            using (HttpClient client = new HttpClient())
            {
                client.BaseAddress = new Uri(GazeSettings.Global.PredictiveURL);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Only the status is checked, and the response body is ignored.
                HttpResponseMessage response = client.PostAsJsonAsync("select", new Selection { text = text, choices = choices, selection = selection }).Result;
                response.EnsureSuccessStatusCode();
            }
        }

    }
}
