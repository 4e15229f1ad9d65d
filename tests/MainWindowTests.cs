/*
 * Drives ChimeAgentApp without showing it. The server check runs by calling the private
 * OnServerButtonClick through reflection. The results are read from the form's controls and from
 * AppSettings. One test changes the server and expects the registrations to move to it. Another
 * gives a server that fails and expects the old one to stay. The third checks that an unticked
 * context-window box comes back unticked after the settings are reloaded.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace LaunchContextWindow.Tests
{
    public class MainWindowTests
    {
        public MainWindowTests()
        {
            Agent.Clear();
        }

        /// <summary>
        /// Writes the address into the text box, then runs the click handler directly on the test
        /// thread, with a null sender. It returns whatever the handler left in the status label.
        /// </summary>
        private static string CheckServer(ChimeAgentApp window, string address)
        {
            Agent.Find<TextBox>(window, "serverTextBox").Text = address;
            typeof(ChimeAgentApp).GetMethod("OnServerButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
                                 .Invoke(window, new object[] { null, EventArgs.Empty });
            return Agent.Find<Label>(window, "statusLabel").Text;
        }

        [Fact]
        public void ANewServerIsCheckedThenSetAndTheRegistrationsFollowIt()
        {
            string newServer = Agent.Server + "/Chime";
            using (var window = new ChimeAgentApp())
            {
                Agent.Clear();
                // AppSettings is static and shared by every test class. The finally block
                // therefore puts the server address back, even if an assert fails.
                try
                {
                    Assert.Contains("sip:sales@example.com", CheckServer(window, newServer));
                    Assert.Equal(newServer, AppSettings.ChimeServer);
                    // Both sip: registrations are removed, then registered again. The sales one
                    // must now point at the new server's session address.
                    Assert.Equal(2, Agent.WaitFor("removed"));
                    Assert.Equal(1, Agent.WaitFor("registered .* for sip:sales@example.com: " + newServer + "/session/QueueSession/"));
                    Assert.Equal(2, Agent.WaitFor("registered"));
                }
                finally
                {
                    AppSettings.ChimeServer = Agent.Server;
                }
            }
        }

        [Fact]
        public void AServerThatFailsShowsTheErrorAndKeepsTheOldServer()
        {
            using (var window = new ChimeAgentApp())
            {
                // Nothing is expected to answer on loopback port 1. The label must show some error
                // text, and the server setting must not change.
                Assert.NotEqual("", CheckServer(window, "http://127.0.0.1:1"));
                Assert.Equal(Agent.Server, AppSettings.ChimeServer);
            }
        }

        [Fact]
        public void AnUntickedUseContextWindowIsUntickedAfterARestart()
        {
            using (var window = new ChimeAgentApp())
            {
                Agent.Find<CheckBox>(window, "useContextWindowCheckBox").Checked = false;
            }
            // As after a restart, the field is back to its default until the settings are loaded.
            typeof(AppSettings).GetField("_useContextWindow", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);

            // The unticked value has to come back from the saved settings, not from the field.
            AppSettings.TryLoadSettings();
            Assert.False(AppSettings.UseContextWindow);
            using (var window = new ChimeAgentApp())
            {
                Assert.False(Agent.Find<CheckBox>(window, "useContextWindowCheckBox").Checked);
            }
        }
    }
}
