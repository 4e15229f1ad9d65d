// Stand-in for the Chime server, which can't be had here: its queue API only.
// GET .../Api/Queues/{agent URI}/uris answers the JSON list of the queues whose members include that
// agent, read from the queues file (queue URI -> member URIs) at every request; other paths get 404.
// Usage: ChimeServer.exe <port> <queues file>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace ChimeServer
{
    public static class Program
    {
        private static readonly Regex QueuesPath = new Regex("/Api/Queues/([^/]+)/uris$", RegexOptions.IgnoreCase);

        public static void Main(string[] args)
        {
            string queuesFile = Path.GetFullPath(args[1]);
            var listener = new HttpListener();
            string address = "http://127.0.0.1:" + int.Parse(args[0]) + "/";
            listener.Prefixes.Add(address);
            listener.Start();
            Console.WriteLine(address);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context, queuesFile);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext context, string queuesFile)
        {
            Match match = QueuesPath.Match(context.Request.Url.AbsolutePath);
            if (!match.Success || context.Request.HttpMethod != "GET")
            {
                context.Response.StatusCode = 404;
                return;
            }

            string agent = Uri.UnescapeDataString(match.Groups[1].Value);
            var queues = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(File.ReadAllText(queuesFile));
            List<string> agentQueues = queues.Where(q => q.Value.Contains(agent, StringComparer.OrdinalIgnoreCase))
                                             .Select(q => q.Key)
                                             .ToList();

            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(agentQueues));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
