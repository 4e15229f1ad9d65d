// Part of the Lync client stand-in: conversations, their participants and instant messages.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Lync.Model.Extensibility;

namespace Microsoft.Lync.Model.Conversation
{
    public enum ConversationState
    {
        Inactive,
        Active,
        Terminated
    }

    public enum ConversationProperty
    {
        Subject,
        Inviter
    }

    public enum ModalityTypes
    {
        InstantMessage
    }

    public class ConversationManagerEventArgs : EventArgs
    {
        public Conversation Conversation { get; internal set; }
    }

    public class ConversationStateChangedEventArgs : EventArgs
    {
        public ConversationState OldState { get; internal set; }
        public ConversationState NewState { get; internal set; }
    }

    public class MessageSentEventArgs : EventArgs
    {
        public string Text { get; internal set; }
    }

    public class ConversationManager
    {
        public event EventHandler<ConversationManagerEventArgs> ConversationAdded;

        internal void Add(Conversation conversation)
        {
            ConversationAdded?.Invoke(this, new ConversationManagerEventArgs { Conversation = conversation });
        }
    }

    public class Participant
    {
        public IDictionary<ModalityTypes, InstantMessageModality> Modalities { get; } =
            new Dictionary<ModalityTypes, InstantMessageModality>
            {
                { ModalityTypes.InstantMessage, new InstantMessageModality() }
            };
    }

    public class Conversation
    {
        /// <summary>
        /// The inviter is the first of the participants.
        /// </summary>
        internal Conversation(string inviterUri, int participants, string subject)
        {
            Properties[ConversationProperty.Subject] = subject;
            Properties[ConversationProperty.Inviter] = new Contact(inviterUri);
            for (var i = 0; i < participants; i++)
            {
                Participants.Add(new Participant());
            }
            Window = new ConversationWindow(subject);
        }

        public event EventHandler<ConversationStateChangedEventArgs> StateChanged;

        public ConversationState State { get; private set; } = ConversationState.Active;
        public IDictionary<ModalityTypes, InstantMessageModality> Modalities { get; } =
            new Dictionary<ModalityTypes, InstantMessageModality>
            {
                { ModalityTypes.InstantMessage, new InstantMessageModality() }
            };
        public IDictionary<ConversationProperty, object> Properties { get; } = new Dictionary<ConversationProperty, object>();
        public IList<Participant> Participants { get; } = new List<Participant>();
        internal ConversationWindow Window { get; private set; }

        /// <summary>
        /// Nothing is sent to the other parties, unlike the real client: the stub only prints and
        /// marks the conversation terminated.
        /// </summary>
        public void End()
        {
            Console.WriteLine("Lync stand-in: conversation '{0}' ended", Properties[ConversationProperty.Subject]);
            Terminate();
        }

        internal void Terminate()
        {
            var args = new ConversationStateChangedEventArgs { OldState = State, NewState = ConversationState.Terminated };
            State = ConversationState.Terminated;
            StateChanged?.Invoke(this, args);
        }
    }

    public class InstantMessageModality
    {
        public event EventHandler<MessageSentEventArgs> InstantMessageReceived;

        /// <summary>
        /// This only prints, while the real modality's Accept accepts the incoming instant message
        /// invitation.
        /// </summary>
        public void Accept()
        {
            Console.WriteLine("Lync stand-in: instant messages accepted");
        }

        public IAsyncResult BeginSendMessage(string text, AsyncCallback callback, object state)
        {
            // Unlike the real modality, no message reaches anyone: the operation completes before
            // returning and calls the callback on this thread.
            Console.WriteLine("Lync stand-in: sent \"{0}\"", text);
            return Completed(text, callback, state);
        }

        public void EndSendMessage(IAsyncResult result)
        {
            ((Task) result).Wait();
        }

        internal void Receive(string text)
        {
            InstantMessageReceived?.Invoke(this, new MessageSentEventArgs { Text = text });
        }

        /// <summary>
        /// An operation of the stand-in completes at once: this hands its result to the callback.
        /// </summary>
        internal static IAsyncResult Completed(string result, AsyncCallback callback, object state)
        {
            var source = new TaskCompletionSource<string>(state);
            source.SetResult(result);
            callback?.Invoke(source.Task);
            return source.Task;
        }
    }
}
