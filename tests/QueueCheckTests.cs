/*
 * Runs CweRegistrations.CheckQueueMemberships against the server, which answers from the queues
 * file. The test checks that each sip: queue holding agent1 gets a registration at the configured
 * size. It also checks that a queue missing from a rewritten file has its registration removed and
 * drops out of QueueUris.
 */
using System.IO;
using Microsoft.Lync.Model.Extensibility;
using Xunit;

namespace LaunchContextWindow.Tests
{
    public class QueueCheckTests
    {
        [Fact]
        public void RegistersOneExtensionPerSipQueueOfTheAgentAndRemovesWhatTheServerDrops()
        {
            Agent.Clear();
            // Clearing all registrations first means that each registration from the next check is
            // new and prints a "registered" line.
            CweRegistrations.ClearRegistrations();
            AppSettings.CweSize = ConversationWindowExtensionSize.Small;
            Agent.Clear();

            CweRegistrations.CheckQueueMemberships(null, null);
            Assert.Equal(1, Agent.WaitFor("registered .* for sip:sales@example.com: " + Agent.Server +
                                          "/session/QueueSession/sip:sales@example.com \\(Small\\)"));
            Assert.Equal(1, Agent.WaitFor("registered .* for sip:support@example.com: "));
            // Only two lines appear, because the tel: queue gets no registration.
            Assert.Equal(2, Agent.WaitFor("registered"));

            try
            {
                File.WriteAllText(Agent.QueuesFile, Agent.Queues.Replace("'sip:support@example.com'", "'sip:gone@example.com'"));
                Agent.Clear();
                CweRegistrations.CheckQueueMemberships(null, null);
                Assert.Equal(1, Agent.WaitFor("removed .* for sip:support@example.com"));
                Assert.DoesNotContain("sip:support@example.com", AppSettings.QueueUris);
            }
            finally
            {
                // Restores the file and the size, because other test classes read both.
                File.WriteAllText(Agent.QueuesFile, Agent.Queues);
                AppSettings.CweSize = ConversationWindowExtensionSize.Large;
            }
        }
    }
}
