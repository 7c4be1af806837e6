// Replaces the dreamlo leaderboard web service that HighScores calls (not the service itself): it
// serves on the port given as its argument, keeps one score a name while it runs, and answers
//   GET /lb/{code}/add/{name}/{score}  stores the score under the URL-decoded name
//   GET /lb/{code}/pipe/               one line an entry, name|score, highest first
// The game reaches it through the http_proxy setting. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

Dictionary<string, int> scores = new Dictionary<string, int>();
HttpListener listener = new HttpListener();
listener.Prefixes.Add("http://*:" + args[0] + "/");
listener.Start();
Console.WriteLine("Leaderboard on port " + args[0]);

while (true)
{
    HttpListenerContext context = listener.GetContext();
    string[] parts = context.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
    string answer = null;
    if (parts.Length == 5 && parts[0] == "lb" && parts[2] == "add" && int.TryParse(parts[4], out int score))
    {
        scores[WebUtility.UrlDecode(parts[3])] = score;
        answer = "OK";
    }
    else if (parts.Length == 3 && parts[0] == "lb" && parts[2] == "pipe")
        answer = string.Concat(scores.OrderByDescending(e => e.Value).Select(e => e.Key + "|" + e.Value + "\n"));

    context.Response.StatusCode = answer == null ? 404 : 200;
    byte[] body = Encoding.UTF8.GetBytes(answer ?? "Not found");
    context.Response.OutputStream.Write(body, 0, body.Length);
    context.Response.Close();
}
