// Stand-in for the Lync / Skype for Business client and its SDK (Microsoft.Lync.Model), a host program
// that doesn't exist here. It holds only what LaunchContextWindow calls; Driver lets whoever runs the
// program act as the other side.
using System;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Extensibility;

namespace Microsoft.Lync.Model
{
    public enum ClientState
    {
        Invalid,
        SignedOut,
        SignedIn
    }

    public enum LyncClientCapabilityTypes
    {
        InstantMessaging = 1
    }

    public class ClientNotFoundException : Exception
    {
        public ClientNotFoundException(string message) : base(message)
        {
        }
    }

    public class ClientStateChangedEventArgs : EventArgs
    {
        public ClientState OldState { get; internal set; }
        public ClientState NewState { get; internal set; }
    }

    public class Contact
    {
        internal Contact(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; private set; }
    }

    public class Self
    {
        public Contact Contact { get; internal set; }
    }

    public class LyncClient
    {
        /// <summary>
        /// The environment variable that holds the signed-in agent's SIP URI; while it is unset,
        /// Lync counts as not running.
        /// </summary>
        public const string SignInUriVariable = "LYNC_SIGN_IN_URI";

        private static readonly object ClientLock = new object();
        private static LyncClient _client;
        private readonly Contact _contact;

        private LyncClient(string uri)
        {
            _contact = new Contact(uri);
            Self = new Self { Contact = _contact };
            State = ClientState.SignedIn;
            ConversationManager = new ConversationManager();
        }

        public event EventHandler ClientDisconnected;
        public event EventHandler<ClientStateChangedEventArgs> StateChanged;

        public ClientState State { get; private set; }
        public Self Self { get; private set; }
        public ConversationManager ConversationManager { get; private set; }

        public LyncClientCapabilityTypes Capabilities
        {
            // This is a fixed value: the stub always reports instant messaging alone, whatever the
            // real client supports.
            get { return LyncClientCapabilityTypes.InstantMessaging; }
        }

        public static LyncClient GetClient(bool sideBySide)
        {
            // The real GetClient connects to the running client process instead of reading an
            // environment variable.
            string uri = Environment.GetEnvironmentVariable(SignInUriVariable);
            if (string.IsNullOrEmpty(uri))
            {
                throw new ClientNotFoundException("No Lync client: " + SignInUriVariable + " is not set");
            }

            lock (ClientLock)
            {
                if (_client == null || _client.State == ClientState.Invalid)
                {
                    _client = new LyncClient(uri);
                    Driver.Start();
                }
                return _client;
            }
        }

        public Automation GetAutomation()
        {
            return new Automation();
        }

        public ApplicationRegistration CreateApplicationRegistration(string appId, string uri)
        {
            return new ApplicationRegistration(appId, uri);
        }

        internal void ChangeState(ClientState state)
        {
            var args = new ClientStateChangedEventArgs { OldState = State, NewState = state };
            State = state;
            Self.Contact = state == ClientState.SignedIn ? _contact : null;
            Console.WriteLine("Lync stand-in: client {0} -> {1}", args.OldState, state);
            StateChanged?.Invoke(this, args);
        }

        internal void Disconnect()
        {
            State = ClientState.Invalid;
            Console.WriteLine("Lync stand-in: client disconnected");
            ClientDisconnected?.Invoke(this, EventArgs.Empty);
        }
    }
}
