/*
 * Describes one call for HttpClient: a path appended to baseUrl, the method, headers, query, POST
 * form, a timeout in seconds and a retry flag.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class HttpClentRequest {
    public string url;
    public string type;
    public bool canRetry = true;
    public Dictionary<string, string> headers;
    public Dictionary<string, string> query;
    public WWWForm formParams;
    public int timeout = 5;
}
