/*
 * Checks how the tests' queue state follows the Lync client: signing out and back in, and a
 * disconnect that brings a new client. Queue URIs, registrations and conversation handling must
 * all follow the current client.
 */
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Xunit;

namespace LaunchContextWindow.Tests
{
    public class LyncClientTests
    {
        public LyncClientTests()
        {
            Agent.Clear();
        }

        [Fact]
        public void SignOutClearsTheQueuesAndRegistrationsAndSignInBringsThemBack()
        {
            // Runs the membership check so that there are registrations for the sign-out to
            // remove.
            CweRegistrations.CheckQueueMemberships(null, null);
            Agent.Clear();

            Driver.Execute("signout");
            Assert.Empty(AppSettings.QueueUris);
            // Agent1 is in three queues, but one of them is tel:+15550100. Only the two sip:
            // queues have registrations, so two are removed.
            Assert.Equal(2, Agent.WaitFor("removed .* for sip:"));

            Agent.Clear();
            Driver.Execute("signin");
            // QueueUris holds all three queues, the tel: one included. Only the two sip: queues
            // are registered again.
            Assert.Equal(3, AppSettings.QueueUris.Count);
            Assert.Equal(2, Agent.WaitFor("registered .* for sip:"));
        }

        [Fact]
        public void AfterADisconnectAConversationOnTheNewClientIsHandledOnce()
        {
            AppSettings.UseContextWindow = true;
            LyncClient old = AgentExtensionApp.LyncClient;

            Driver.Execute("disconnect");
            Assert.NotSame(old, AgentExtensionApp.LyncClient);

            Agent.Clear();
            Driver.Execute("conversation sip:support@example.com 3 [Ann] new client");
            Driver.Execute("accept");
            // Exactly one match, so the conversation is handled only once on the new client.
            Assert.Equal(1, Agent.WaitFor("extensibility window opened in '\\[Ann\\] new client'"));
        }
    }
}
