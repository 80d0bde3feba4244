// Stand-in for the RestClient package (Proyecto26): real HTTP GET/PUT with JSON by
// UnityEngine.JsonUtility, answered at once on the caller's thread.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using UnityEngine;

namespace Proyecto26
{
    public static class RestClient
    {
        static readonly HttpClient client = new HttpClient();

        public static RequestResult<T> Get<T>(string url)
        {
            return new RequestResult<T>(Send(new HttpRequestMessage(HttpMethod.Get, url)));
        }

        public static void Put(string url, object body)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, url);
            request.Content = new StringContent(JsonUtility.ToJson(body), Encoding.UTF8, "application/json");
            Send(request);
        }

        // Returns the response body, or null after logging a failed request.
        static string Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = client.Send(request))
                using (StreamReader reader = new StreamReader(response.Content.ReadAsStream()))
                {
                    string body = reader.ReadToEnd();
                    if (response.IsSuccessStatusCode)
                        return body;
                    Debug.LogError(request.Method + " " + request.RequestUri + ": " + (int)response.StatusCode + " " + body);
                }
            }
            catch (HttpRequestException e)
            {
                Debug.LogError(request.Method + " " + request.RequestUri + ": " + e.Message);
            }
            return null;
        }
    }

    /// <summary>The answer of a request; Then calls back only when it succeeded.</summary>
    public class RequestResult<T>
    {
        readonly string body;

        public RequestResult(string body)
        {
            this.body = body;
        }

        public void Then(Action<T> callback)
        {
            if (body != null)
                callback(JsonUtility.FromJson<T>(body));
        }
    }
}
