// Part of the Lync client stand-in: reads standard input, one event a line, so that whoever runs the
// program can act as the other side (see README).
using System;
using System.Threading;

namespace Microsoft.Lync.Model.Conversation
{
    /// <summary>
    /// The real SDK has no such class: lines on standard input stand for what remote users and the
    /// client itself would do.
    /// </summary>
    public static class Driver
    {
        private const string Usage = "Lync stand-in: lines are conversation <inviter URI> <participants> [subject], " +
                                     "message <text>, accept, leave, signout, signin, disconnect";

        private static int _started;
        private static Conversation _newest;

        internal static void Start()
        {
            if (Interlocked.Exchange(ref _started, 1) == 1)
            {
                return;
            }
            new Thread(() =>
                       {
                           string line;
                           while ((line = Console.In.ReadLine()) != null)
                           {
                               Execute(line);
                           }
                       }) { IsBackground = true }.Start();
        }

        public static void Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            try
            {
                LyncClient client = LyncClient.GetClient(false);
                switch (words[0])
                {
                    case "conversation":
                        string[] args = rest.Split(new[] { ' ' }, 3);
                        _newest = new Conversation(args[0], int.Parse(args[1]), args.Length > 2 ? args[2] : "");
                        client.ConversationManager.Add(_newest);
                        break;
                    case "message":
                        _newest.Participants[0].Modalities[ModalityTypes.InstantMessage].Receive(rest);
                        break;
                    case "accept":
                        _newest.Window.Show();
                        break;
                    case "leave":
                        Console.WriteLine("Lync stand-in: the customer left");
                        _newest.Terminate();
                        break;
                    case "signout":
                        client.ChangeState(ClientState.SignedOut);
                        break;
                    case "signin":
                        client.ChangeState(ClientState.SignedIn);
                        break;
                    case "disconnect":
                        client.Disconnect();
                        break;
                    default:
                        Console.WriteLine(Usage);
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Lync stand-in: " + ex.Message);
            }
        }
    }
}
