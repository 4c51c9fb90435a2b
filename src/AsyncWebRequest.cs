/*
 * Starts an HTTP request for the URL in the constructor and lets callers poll it. The response
 * callback runs on another thread and fills either Content or Error before it sets IsDone. Callers
 * should read Content or Error only after IsDone turns true.
 */
using System;
using System.Net;
using System.IO;

public class AsyncWebRequest
{
    private bool isDone;
    private string error;
    private string content;

    public AsyncWebRequest(string url)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.UserAgent = "FRACT OSC 1.0.0";

        request.BeginGetResponse(new AsyncCallback(ResponseCallback), request);
    }

    private void ResponseCallback(IAsyncResult ar)
    {
        HttpWebRequest request = (HttpWebRequest)ar.AsyncState;

        try
        {
            HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(ar);
            
            if (response.StatusCode == HttpStatusCode.OK)
            {
                StreamReader reader = new StreamReader(response.GetResponseStream());
                content = reader.ReadToEnd();
            }
            else
            {
                // Reached only for statuses that EndGetResponse does not throw on; HTTP error
                // statuses arrive as a WebException in the catch below.
                error = response.StatusCode + " " + response.StatusDescription;
            }

            response.Close();
        }
        catch (Exception exception)
        {
            error = exception.Message;
        }

        // Set last, so the result or error is assigned before completion is reported, on both the
        // success and the failure path.
        isDone = true;
    }

    public bool IsDone
    {
        get { return isDone; }
    }

    public string Error
    {
        get { return error; }
    }

    public string Content
    {
        get { return content; }
    }
}
