// Part of the Lync client stand-in: conversation windows and the registration of conversation window
// extensions (the client's table of registered applications).
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Lync.Model.Conversation;

namespace Microsoft.Lync.Model.Extensibility
{
    public enum ConversationWindowExtensionSize
    {
        Small,
        Medium,
        Large
    }

    public enum ConversationWindowState
    {
        Initialized,
        Visible
    }

    public class ConversationWindowStateChangedEventArgs : EventArgs
    {
        public ConversationWindowState OldState { get; internal set; }
        public ConversationWindowState NewState { get; internal set; }
    }

    public class Automation
    {
        public ConversationWindow GetConversationWindow(Conversation.Conversation conversation)
        {
            return conversation.Window;
        }
    }

    public class ConversationWindow
    {
        private static int _lastHandle;
        private readonly string _subject;
        private ConversationWindowState _state = ConversationWindowState.Initialized;

        internal ConversationWindow(string subject)
        {
            _subject = subject;
            Handle = new IntPtr(Interlocked.Increment(ref _lastHandle));
        }

        public event EventHandler<ConversationWindowStateChangedEventArgs> StateChanged;

        public IntPtr Handle { get; private set; }

        /// <summary>
        /// This only prints, where the real ConversationWindow.Close closes the conversation
        /// window.
        /// </summary>
        public void Close()
        {
            Console.WriteLine("Lync stand-in: conversation window '{0}' closed", _subject);
        }

        public IAsyncResult BeginOpenExtensibilityWindow(string applicationId, AsyncCallback callback, object state)
        {
            // This completes at once without opening any window, and the application's
            // registration is only checked in EndOpenExtensibilityWindow.
            return InstantMessageModality.Completed(applicationId, callback, state);
        }

        public void EndOpenExtensibilityWindow(IAsyncResult result)
        {
            string applicationId = ((Task<string>) result).Result;
            ApplicationRegistration registration;
            if (!ApplicationRegistration.Registered.TryGetValue(applicationId, out registration))
            {
                throw new InvalidOperationException("Application not registered: " + applicationId);
            }
            registration.Print("extensibility window opened in '" + _subject + "':");
        }

        internal void Show()
        {
            var args = new ConversationWindowStateChangedEventArgs { OldState = _state, NewState = ConversationWindowState.Visible };
            _state = ConversationWindowState.Visible;
            StateChanged?.Invoke(this, args);
        }
    }

    public class ApplicationRegistration
    {
        internal static readonly ConcurrentDictionary<string, ApplicationRegistration> Registered =
            new ConcurrentDictionary<string, ApplicationRegistration>();

        private readonly string _appId;
        private readonly string _uri;
        private string _url;
        private ConversationWindowExtensionSize _size;

        internal ApplicationRegistration(string appId, string uri)
        {
            _appId = appId;
            _uri = uri;
        }

        public void SetExtensibilityWindowProperties(string internalUrl, string externalUrl,
                                                     ConversationWindowExtensionSize size)
        {
            // externalUrl is ignored, unlike the real registration, which keeps both addresses.
            _url = internalUrl;
            _size = size;
        }

        public void AddRegistration()
        {
            // The registration lives only in this process's memory, while the real AddRegistration
            // stores it for the client to read.
            Registered[_appId] = this;
            Print("registered");
        }

        public void RemoveRegistration()
        {
            ApplicationRegistration removed;
            Registered.TryRemove(_appId, out removed);
            Print("removed");
        }

        internal void Print(string what)
        {
            Console.WriteLine("Lync stand-in: {0} {1} for {2}: {3} ({4})", what, _appId, _uri, _url, _size);
        }
    }
}
