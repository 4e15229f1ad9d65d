using System;
using System.Collections.Generic;
using System.Media;
using System.Windows.Forms;
using Microsoft.Lync.Model.Conversation;

namespace LaunchContextWindow
{
    /// <summary>
    /// The accept prompt of a queue chat: Yes to accept, No to decline; Cancel when closed any other
    /// way or when the conversation ends while it is open.
    /// </summary>
    public partial class ConfirmDialog : Form
    {
        private readonly Conversation _conversation;

        public ConfirmDialog(string source, List<string> messages, Conversation c)
        {
            InitializeComponent();

            sourceLabel.Text = source;
            messagesTextBox.Lines = messages.ToArray();

            _conversation = c;
            _conversation.StateChanged += OnConversationStateChanged;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            if (AppSettings.EnableSound)
            {
                SystemSounds.Asterisk.Play();
            }
        }

        // Raised off the UI thread
        private void OnConversationStateChanged(object sender, ConversationStateChangedEventArgs e)
        {
            if (e.NewState == ConversationState.Terminated && IsHandleCreated)
            {
                BeginInvoke(new Action(() => DialogResult = DialogResult.Cancel));
            }
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            _conversation.StateChanged -= OnConversationStateChanged;
        }
    }
}
