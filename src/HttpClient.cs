/*
 * Sends HTTP requests through UnityWebRequest and passes the status code and body to a callback.
 * Request starts an Execute coroutine, which builds the URL and method, adds the stored bearer
 * token, the language and any per-request headers, then waits for the response. On a network error
 * for a retryable request, the callback is skipped and a popup opens whose AGAIN button calls
 * Retry, which reruns Execute with the stored request. The shared loading indicator is shown while
 * a request runs and hidden when it ends.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Each request runs in its own coroutine. Only the most recently failed request is kept for the
/// retry popup.
/// </summary>
public class HttpClient : MonoBehaviour {
    public static class REQUEST_TYPE {
        public const string GET = "GET";
        public const string POST = "POST";
        public const string PUT = "PUT";
        public const string DELETE = "DELETE";
    }

    public string baseUrl = string.Empty;
    public float waitTimeForTest;

    private HttpClentRequest lastRequest;
    private HttpClentResponseEvent lastEventResponse;

    private string _accessToken;
    private string _language;

    /// <summary>
    /// These setters are write-only; a null or empty value leaves the matching header off.
    /// </summary>
    public string AccessToken { set { _accessToken = value; } }
    public string Language { set { _language = value; } }

    public void Request (
        HttpClentRequest request,
        HttpClentResponseEvent eventResponse
    ) {
        StartCoroutine(Execute(request, eventResponse));
    }

    IEnumerator Execute(
        HttpClentRequest request,
        HttpClentResponseEvent eventResponse
    ) {
        if (UIMenager.share.httpLoadingIndicator != null) {
            UIMenager.share.httpLoadingIndicator.SetActive(true);
        }

        UnityWebRequest www = null;
        string type = request.type.ToUpper();
        string url = baseUrl + request.url;
        string queryPath = string.Empty;

        // Each pair is URL-escaped and joined with ? for the first pair and & after it, so {hit:
        // true, page: 2} gives ?hit=true&page=2.
        if (request.query != null && request.query.Count > 0) {
            foreach(var param in request.query) {
               queryPath += (queryPath == string.Empty ? "?" : "&") + UnityWebRequest.EscapeURL(param.Key) + "=" + UnityWebRequest.EscapeURL(param.Value);
            }
            if (queryPath != string.Empty) {
                url += queryPath;
            }
        }

        Debug.Log(type + " : " + url);

        // A type other than these four leaves www null, so nothing is sent and the callback is
        // never called.
        if (type == "GET") {
            www = UnityWebRequest.Get(url);

        } else if (type == "POST") {
            www = UnityWebRequest.Post(url, request.formParams);

        } else if (type == "DELETE") {
            www = UnityWebRequest.Delete(url);

        } else if (type == "PUT") {
            // PUT sends a fixed UTF-8 text body; formParams are used only for POST.
            byte[] body = Encoding.UTF8.GetBytes("Unity request");
            www = UnityWebRequest.Put(url, body);
        }

        if (www != null) {
            if (_accessToken != null && _accessToken != string.Empty) {
                www.SetRequestHeader("Authorization", "bearer " + _accessToken);
            }
            if (_language != null && _language != string.Empty) {
                www.SetRequestHeader("Accept-Language", _language);
            }
            if (request.headers != null && request.headers.Count > 0) {
                foreach(var header in request.headers) {
                  www.SetRequestHeader(header.Key, header.Value);
                }
            }
            // UnityWebRequest.timeout is in seconds, so the default of 5 aborts the request after
            // five seconds.
            www.timeout = request.timeout;

            yield return www.SendWebRequest();

            // Adds a delay of waitTimeForTest seconds after the response arrives and before it is
            // handled.
            if (waitTimeForTest > 0) {
                yield return new WaitForSeconds(waitTimeForTest);
            }

            long statusCode = www.responseCode;
            string data = string.Empty;

            if (www.isNetworkError || www.isHttpError) {
                // A network failure without retry reaches the callback with this text; on an HTTP
                // error, a non-empty body replaces it below.
                data = "Connection Error!";

                if (www.isNetworkError){
                    if (UIMenager.share.httpLoadingIndicator != null) {
                        UIMenager.share.httpLoadingIndicator.SetActive(false);
                    }

                    if (request.canRetry) {
                        // Stored on failure, so Retry replays this exact request with the same callback.
                        lastRequest = request;
                        lastEventResponse = eventResponse;
                        www.Dispose();
                        PopupRetry();
                        yield break;
                    }
                }
            }

            if (!www.isNetworkError && www.downloadHandler != null && www.downloadHandler.text != string.Empty) {
                data = www.downloadHandler.text;
            }

            // In DEV every response is logged; elsewhere only codes outside 200-299 are logged.
            if (App.ENV == App.Environment.DEV || (statusCode >= 300 || statusCode < 200)) {
                Debug.Log("HTTP RESPONSE: " + statusCode + ", data: " + data);
            }

            if (eventResponse != null) {
                eventResponse(statusCode, data);
            }
            www.Dispose();
        }

        if (UIMenager.share.httpLoadingIndicator != null) {
            UIMenager.share.httpLoadingIndicator.SetActive(false);
        }
    }

    /// <summary>
    /// HOME quits the game and AGAIN calls Retry.
    /// </summary>
    void PopupRetry () {
        PopupObj p = new PopupObj();
        p.title = App.T("error_popup_no_internet_title", "Error");
        p.text = App.T("error_popup_no_internet_text", "Please check your internet connection.");
        p.status = PopupObj.Status.ERROR;
        p.buttonTextLeft = App.T("base_btn_home", "HOME");
        p.buttonTextRight = App.T("base_btn_again", "AGAIN");
        p.actionButtonLeft = () => { App.QuitGame(); };
        p.actionButtonRight = () => { Retry(); };

        Popup.share.Open(p);
    }

    /// <summary>
    /// Closes the popup after starting the new attempt; another network failure opens it again.
    /// </summary>
    void Retry () {
        Debug.Log("HTTP CLIENT RETRY");
        StartCoroutine(Execute(lastRequest, lastEventResponse));
        Popup.share.Close();
    }
}
