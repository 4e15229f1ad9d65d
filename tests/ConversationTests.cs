/*
 * Checks what happens to incoming conversations. A queue chat brings up a ConfirmDialog, and the
 * dialog's answer, or the customer leaving, is reported. A web chat from a queue opens its context
 * window only after it is accepted. A conversation from a non-queue address gets neither. Each
 * test starts conversations through Driver.Execute and then counts the lines that Agent.WaitFor
 * finds in the printed output.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Lync.Model.Conversation;
using Xunit;

namespace LaunchContextWindow.Tests
{
    public class ConversationTests
    {
        public ConversationTests()
        {
            // The first Clear also triggers Agent's one-time setup. The membership check loads
            // agent1's queues from the queues file, so that sip:sales and sip:support count as
            // queues below. The second Clear then drops the registration lines that the check
            // printed.
            Agent.Clear();
            CweRegistrations.CheckQueueMemberships(null, null);
            Agent.Clear();
        }

        [Theory]
        [InlineData("acceptButton", "sent \"y\"")]
        [InlineData("declineButton", "sent \"n\"")]
        [InlineData("leave", "the customer left")]
        public void AQueueChatBringsUpThePromptAndItsAnswerIsSent(string action, string answer)
        {
            AppSettings.ReplacePrompt = true;
            AppSettings.EnableSound = false;

            Driver.Execute("conversation sip:sales@example.com 2 Order");
            Driver.Execute("message Where is my order?");
            ConfirmDialog prompt = null;
            // Polls Application.OpenForms every 100 ms for up to 100 tries, which is about 10 s,
            // because the dialog appears on another thread.
            for (var waited = 0; prompt == null && waited < 100; waited++)
            {
                Thread.Sleep(100);
                prompt = Application.OpenForms.OfType<ConfirmDialog>().FirstOrDefault();
            }
            Assert.NotNull(prompt);
            // The dialog's controls are read on the dialog's own thread through Invoke, not on the
            // test thread.
            prompt.Invoke(new MethodInvoker(() =>
                          {
                              Assert.Equal("Order", Agent.Find<Label>(prompt, "sourceLabel").Text);
                              Assert.Equal("Where is my order?", Agent.Find<TextBox>(prompt, "messagesTextBox").Text);
                          }));

            if (action == "leave")
            {
                Driver.Execute(action);
                Assert.Equal(1, Agent.WaitFor("conversation window 'Order' closed"));
                // A wait of 0 seconds checks only once: seconds * 10 is 0, so the first pass
                // returns whatever count is there.
                Assert.Equal(0, Agent.WaitFor("sent", 0));
            }
            else
            {
                prompt.Invoke(new MethodInvoker(() => Agent.Find<Button>(prompt, action).PerformClick()));
                Assert.Equal(1, Agent.WaitFor("conversation 'Order' ended"));
            }
            Assert.Equal(1, Agent.WaitFor(answer));
            // On the prompt path, no extensibility window may be opened.
            Assert.Equal(0, Agent.WaitFor("opened", 0));
        }

        [Fact]
        public void AWebChatFromAQueueOpensItsContextWindowOnceTheConversationWindowIsVisible()
        {
            AppSettings.UseContextWindow = true;

            Driver.Execute("conversation sip:support@example.com 3 [Customer] question");
            // Before the accept, nothing may open within 1 s.
            Assert.Equal(0, Agent.WaitFor("opened", 1));

            Driver.Execute("accept");
            // The brackets are escaped because the pattern is a regex. The expected address is the
            // server, then /session/QueueSession/, then the queue URI.
            Assert.Equal(1, Agent.WaitFor("extensibility window opened in '\\[Customer\\] question': .* for sip:support@example.com: " +
                                          Agent.Server + "/session/QueueSession/sip:support@example.com"));
        }

        [Fact]
        public void AConversationNotFromAQueueIsLeftAlone()
        {
            AppSettings.ReplacePrompt = true;
            AppSettings.UseContextWindow = true;

            Driver.Execute("conversation sip:friend@example.com 2 [Lunch] today?");
            Driver.Execute("accept");
            // The pattern matches either word. Because nothing should match, this check waits the
            // full 2 s (20 polls) before returning 0.
            Assert.Equal(0, Agent.WaitFor("accepted|opened", 2));
        }
    }
}
