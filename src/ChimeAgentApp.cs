/*
 * Copies the stored AppSettings values into the settings controls, then sends each later control
 * change back to its AppSettings setter. The constructor has to call InitializeComponent before it
 * touches any control. Setting a control here can already raise that control's change handler,
 * which stores the same value again. A new server address is stored only after
 * AgentExtensionApp.GetQueueUrisFromServer returns without an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Lync.Model.Extensibility;

namespace LaunchContextWindow
{
    /// <summary>
    /// The main window: its settings area shows every setting and hands each change to its
    /// AppSettings setter, which saves it at once.
    /// </summary>
    public partial class ChimeAgentApp : Form
    {
        public ChimeAgentApp()
        {
            InitializeComponent();

            serverTextBox.Text = AppSettings.ChimeServer;
            // The items are the boxed enum values, so assigning the stored size below selects the
            // matching item by value, and OnSizeChanged can cast the selected item straight back.
            sizeComboBox.Items.AddRange(Enum.GetValues(typeof(ConversationWindowExtensionSize)).Cast<object>().ToArray());
            sizeComboBox.SelectedItem = AppSettings.CweSize;
            // The interval is stored in milliseconds and shown in whole seconds: 30000 shows as
            // 30.
            intervalUpDown.Value = AppSettings.QueueCheckInterval / 1000;
            autoAcceptCheckBox.Checked = AppSettings.AutoAcceptChats;
            useContextWindowCheckBox.Checked = AppSettings.UseContextWindow;
            replacePromptCheckBox.Checked = AppSettings.ReplacePrompt;
            playSoundCheckBox.Checked = AppSettings.EnableSound;
        }

        // A new server is only taken once it answers with the agent's queues.
        private void OnServerButtonClick(object sender, EventArgs e)
        {
            Exception error;
            List<string> queueUris = AgentExtensionApp.GetQueueUrisFromServer(serverTextBox.Text, out error);
            // A failed check leaves the stored server as it was.
            if (error != null)
            {
                statusLabel.Text = error.Message;
                return;
            }

            AppSettings.ChimeServer = serverTextBox.Text;
            // A null list shows as an empty one.
            statusLabel.Text = "Queues: " + string.Join(", ", queueUris ?? new List<string>());
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            AppSettings.CweSize = (ConversationWindowExtensionSize) sizeComboBox.SelectedItem;
        }

        private void OnIntervalChanged(object sender, EventArgs e)
        {
            // This converts back to milliseconds: 45 becomes 45000, and the control's maximum of
            // 86400 gives 86400000, which still fits in an int.
            AppSettings.QueueCheckInterval = (int) intervalUpDown.Value * 1000;
        }

        private void OnAutoAcceptChanged(object sender, EventArgs e)
        {
            AppSettings.AutoAcceptChats = autoAcceptCheckBox.Checked;
        }

        private void OnUseContextWindowChanged(object sender, EventArgs e)
        {
            AppSettings.UseContextWindow = useContextWindowCheckBox.Checked;
        }

        private void OnReplacePromptChanged(object sender, EventArgs e)
        {
            AppSettings.ReplacePrompt = replacePromptCheckBox.Checked;
        }

        private void OnPlaySoundChanged(object sender, EventArgs e)
        {
            AppSettings.EnableSound = playSoundCheckBox.Checked;
        }
    }
}
