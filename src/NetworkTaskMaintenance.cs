/*
 * Checks a raw response body, as bytes or a string, for the text "in_maintenance". On a match the
 * body is cleared and its text moved into errorMessage, so post tasks that check errorMessage
 * afterwards treat the response as failed.
 */
using System;
using System.Text;

public class NetworkTaskMaintenance : INetworkPostTask
{
    public NetworkTaskMaintenance()
    {
    }

    public void postProcess(ref NetworkResponse response)
    {
        string bodyStr = null;
        if (response.body is byte[]) {
            bodyStr = Encoding.UTF8.GetString((byte[]) response.body);
        } else if (response.body is string) {
            bodyStr = (string) response.body;
        } else {
            return;
        }

        if (0 <= bodyStr.IndexOf("in_maintenance")) {
            response.body = null;
            response.errorMessage = bodyStr;
        }
    }
}
