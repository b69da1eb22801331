/// <summary>
/// Receives the HTTP status code and the response text from HttpClient.
/// </summary>
public delegate void HttpClentResponseEvent(long code, string data);
