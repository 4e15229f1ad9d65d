using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Lync.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LaunchContextWindow.Tests
{
    /// <summary>
    /// The program as Main joins it: the Lync stand-in's client got and hooked by AgentExtensionApp,
    /// the Chime server stand-in answering from a queues file, and what the stand-ins print. Each test
    /// class starts them, once, with its first Clear().
    /// </summary>
    internal static class Agent
    {
        public const string Queues = "{'sip:sales@example.com': ['sip:agent1@example.com'], " +
                                     "'sip:support@example.com': ['SIP:Agent1@example.com'], " +
                                     "'tel:+15550100': ['sip:agent1@example.com'], " +
                                     "'sip:other@example.com': ['sip:agent2@example.com']}";

        public static readonly string QueuesFile = Path.GetTempFileName();
        public static readonly string Server;
        private static readonly StringWriter Printed = new StringWriter();
        private static readonly TextWriter Out = TextWriter.Synchronized(Printed);

        static Agent()
        {
            Console.SetOut(Out);
            File.WriteAllText(QueuesFile, Queues);
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            string port = ((IPEndPoint) socket.LocalEndpoint).Port.ToString();
            socket.Stop();
            // Only locals in the server's thread: a static of this class would wait for this constructor.
            var arguments = new[] { port, QueuesFile };
            new Thread(() => ChimeServer.Program.Main(arguments)) { IsBackground = true }.Start();
            Server = "http://127.0.0.1:" + port;
            WaitFor(Server);

            Environment.SetEnvironmentVariable(LyncClient.SignInUriVariable, "sip:agent1@example.com");
            typeof(AgentExtensionApp).GetProperty("LyncClient").SetValue(null, Call("GetLyncComRef"));
            Call("SetupClient");
            AppSettings.ChimeServer = Server;
        }

        public static object Call(string method)
        {
            return typeof(AgentExtensionApp).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static)
                                            .Invoke(null, null);
        }

        public static void Clear()
        {
            lock (Out)
            {
                Printed.GetStringBuilder().Clear();
            }
        }

        /// <summary>
        /// How often the stand-ins have printed a line matching the pattern, once it is there (waiting 10 s at most).
        /// </summary>
        public static int WaitFor(string pattern, int seconds = 10)
        {
            for (var waited = 0; ; waited++)
            {
                lock (Out)
                {
                    int count = Regex.Matches(Printed.ToString(), pattern).Count;
                    if (count > 0 || waited >= seconds * 10)
                    {
                        return count;
                    }
                }
                Thread.Sleep(100);
            }
        }

        public static T Find<T>(Control form, string name) where T : Control
        {
            return (T) form.Controls.Find(name, true).Single();
        }
    }
}
