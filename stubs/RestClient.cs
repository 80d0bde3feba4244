// Stand-in for the RestClient package (Proyecto26): real HTTP GET/PUT with JSON by
// UnityEngine.JsonUtility, answered at once on the caller's thread; a failed request or an answer
// that can't be read goes to Catch.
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
            return new RequestResult<T>(Send(new HttpRequestMessage(HttpMethod.Get, url)), url);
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

    /// <summary>The answer of a request; Then calls back when it succeeded, Catch when it failed.</summary>
    public class RequestResult<T>
    {
        readonly T value;
        readonly Exception error;

        public RequestResult(string body, string url)
        {
            if (body == null)
            {
                error = new HttpRequestException("GET " + url + " failed");
                return;
            }
            try
            {
                value = JsonUtility.FromJson<T>(body);
            }
            catch (Exception e)
            {
                error = e;
            }
        }

        public RequestResult<T> Then(Action<T> callback)
        {
            if (error == null)
                callback(value);
            return this;
        }

        public void Catch(Action<Exception> callback)
        {
            if (error != null)
                callback(error);
        }
    }
}
