// Stand-in for the Unity engine (see Core.cs): UnityWebRequest does real HTTP through
// System.Net.Http, and the UI components hold the values the scripts set, with no rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly HttpRequestMessage message;

        /// <summary>In seconds; 0 waits for ever.</summary>
        public int timeout;
        public long responseCode;
        public bool isNetworkError;
        public bool isHttpError { get { return responseCode >= 400; } }
        public DownloadHandler downloadHandler = new DownloadHandler();

        UnityWebRequest(string method, string url, HttpContent content)
        {
            message = new HttpRequestMessage(new HttpMethod(method), url) { Content = content };
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest("GET", uri, null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest("POST", uri, new FormUrlEncodedContent(formData == null ? new List<KeyValuePair<string, string>>() : formData.fields));
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest("PUT", uri, new ByteArrayContent(bodyData));
        }

        public static UnityWebRequest Delete(string uri)
        {
            return new UnityWebRequest("DELETE", uri, null);
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s);
        }

        public void SetRequestHeader(string name, string value)
        {
            message.Headers.Remove(name);
            message.Headers.TryAddWithoutValidation(name, value);
        }

        public void Dispose()
        {
            message.Dispose();
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation(Send());
        }

        async Task Send()
        {
            using CancellationTokenSource cancel = new CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : Timeout.InfiniteTimeSpan);
            try
            {
                using HttpResponseMessage response = await client.SendAsync(message, cancel.Token);
                downloadHandler.text = await response.Content.ReadAsStringAsync(cancel.Token);
                responseCode = (long)response.StatusCode;
            }
            catch (Exception e)
            {
                Debug.LogError("UnityWebRequest: " + e.Message);
                isNetworkError = true;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly Task request;

        internal UnityWebRequestAsyncOperation(Task request)
        {
            this.request = request;
        }

        /// <summary>
        /// Progress jumps from 0 to 1 when the request completes; Unity reports the values in
        /// between.
        /// </summary>
        public override float progress { get { return request.IsCompleted ? 1f : 0f; } }
        public override bool isDone { get { return request.IsCompleted; } }
    }

    public class DownloadHandler
    {
        public string text = string.Empty;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToList()) listener();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
        public Color color = new Color(0f, 0f, 0f);
    }

    public class InputField : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }

    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }
}
