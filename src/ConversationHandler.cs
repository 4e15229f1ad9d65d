using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using log4net;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Extensibility;
using Application = System.Windows.Forms.Application;

namespace LaunchContextWindow
{
    /// <summary>
    /// Reacts to new conversations from known queue URIs. It either prompts the agent with the Lync
    /// UI hidden, or opens the context window for conferences.
    /// </summary>
    internal static class ConversationHandler
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()
                                                                           .DeclaringType);

        // \[(.+)\] - This regex strips off prefixes from conversation subject. Prefixes that begin with [ and end with ]
        // It gets used to strip off any additional decorations created by Message Emphasis feature.
        private static readonly Regex SubjectRegex = new Regex(@"\[(.+)\]");

        public static void OnConversationAdded(object sender, ConversationManagerEventArgs eventArgs)
        {
            Conversation conversation = eventArgs.Conversation;

            // Conversations already Inactive when added get no handlers and no processing.
            if (conversation.State == ConversationState.Inactive)
            {
                return;
            }

            Log.Info("Conversation added " + conversation.Properties[ConversationProperty.Subject]);

            conversation.StateChanged += (o, e) =>
                                         Log.DebugFormat("{0} {1} -> {2}",
                                                         conversation.Properties
                                                                     [ConversationProperty.Subject],
                                                         e.OldState, e.NewState);

            //Get InviterUri
            Contact inviter =
                conversation.Properties[ConversationProperty.Inviter] as Contact;

            // A null inviter, or one not in AppSettings.QueueUris, ends processing here. With an
            // empty queue list every conversation stops here.
            if (NotAChimeQueue(inviter))
            {
                return;
            }

            var subject = conversation.Properties[ConversationProperty.Subject].ToString();

            Log.Info("Subject: " + subject);

            // Check if Replace Prompt is enabled and this isn't a conference
            if ((AppSettings.ReplacePrompt) && !IsConference(subject) &&
                (conversation.Participants.Count == 2))
            {
                SuppressUI(conversation);
            }
            else
            {
                // Cannot be both. If replace prompt is enabled we will auto accept chats via another method
                if (AppSettings.AutoAcceptChats)
                {
                    AutoAcceptToast();
                }

                // Only open context window for conferences (web chats) because who cares about voice and email
                if (IsConference(subject) && AppSettings.UseContextWindow)
                {
                    PopExtensionWindow(conversation);
                }
                else
                {
                    Log.Debug("Not opening context window");
                }
            }
        }

        /// <summary>
        /// Accepts the IM, gathers incoming messages, and hides the toast and the conversation
        /// window. After one second it shows ConfirmDialog with what has arrived.
        /// </summary>
        private static void SuppressUI(Conversation c)
        {
            try
            {
                var messages = new List<string>();

                // Auto accept and get InstantMessage modality
                InstantMessageModality im =
                    (InstantMessageModality) c.Modalities[ModalityTypes.InstantMessage];
                // A failed Accept is only logged; the handlers and prompt still run.
                try
                {
                    im.Accept();
                }
                catch (Exception ex)
                {
                    Log.Error("Exception in " + ex.TargetSite.Name, ex);
                }

                // Collect messages from customer (out-of-order)
                EventHandler<MessageSentEventArgs> imHandler = (o, args) => messages.Add(args.Text);
                im.InstantMessageReceived += imHandler;
                // One handler sits on the conversation's modality and on every participant's, so
                // messages from any of them land in the same list.
                foreach (Participant participant in c.Participants)
                {
                    var modality = (InstantMessageModality) participant.Modalities[ModalityTypes.InstantMessage];
                    modality.InstantMessageReceived += imHandler;
                }

                // Hide toast
                IntPtr toastHandle = NativeMethods.FindWindow("LyncToastWindowClass", null);
                // FindWindow returns the first window of that class, or zero when no toast is
                // showing.
                if (toastHandle != IntPtr.Zero)
                {
                    NativeMethods.ShowWindowAsync(toastHandle, NativeMethods.SW_HIDE);
                }

                ConversationWindow cw = AgentExtensionApp.Automation.GetConversationWindow(c);

                // If the conversation window is raised, hide it
                cw.StateChanged += (sender, args) =>
                {
                    if (args.NewState ==
                        ConversationWindowState.Visible)
                    {
                        NativeMethods.ShowWindowAsync(cw.Handle, NativeMethods.SW_HIDE);
                    }
                };

                // Wait a sec, then prompt agent
                Task.Delay(1000).ContinueWith(task => ShowPrompt(c, im, cw, messages));
            }
            catch (Exception ex)
            {
                Log.Error("Exception in " + ex.TargetSite.Name, ex);
            }
        }

        /// <summary>
        /// Yes replies "y" and No replies "n", and both then end the conversation. Any other dialog
        /// result sends nothing and only cleans up.
        /// </summary>
        private static void ShowPrompt(Conversation c, InstantMessageModality im,
                                       ConversationWindow cw, List<string> messages)
        {
            try
            {
                string source = c.Properties[ConversationProperty.Subject].ToString();

                DialogResult result;
                using (var dialog = new ConfirmDialog(source, messages, c)
                                    {
                                        TopMost = true
                                    })
                {
                    result = dialog.ShowDialog();
                }

                // Closes the window two seconds later. The Terminated check skips End when the
                // conversation is already over.
                Func<Task> cleanup = () => Task.Delay(TimeSpan.FromSeconds(2))
                                               .ContinueWith(task =>
                                                             {
                                                                 try
                                                                 {
                                                                     cw.Close();

                                                                     if (c.State !=
                                                                         ConversationState
                                                                             .Terminated)
                                                                     {
                                                                         c.End();
                                                                     }
                                                                 }
                                                                 catch (Exception ex)
                                                                 {
                                                                     Log.Error("Exception in " +
                                                                               ex.TargetSite.Name,
                                                                               ex);
                                                                 }
                                                             });

                var endme = new AsyncCallback(asyncResult =>
                                              {
                                                  try
                                                  {
                                                      im.EndSendMessage(asyncResult);
                                                      // Cleanup is only scheduled here. The conversation
                                                      // ends at once on the next line, and the window
                                                      // closes two seconds later.
                                                      cleanup();

                                                      c.End();
                                                  }
                                                  catch (Exception ex)
                                                  {
                                                      Log.Error("Exception in " + ex.TargetSite.Name,
                                                                ex);
                                                  }
                                              });

                // Send appropriate accept/decline message
                if (result == DialogResult.Yes)
                {
                    im.BeginSendMessage("y", endme, im);
                }
                else if (result == DialogResult.No)
                {
                    //Dump customer if no
                    im.BeginSendMessage("n", endme, im);
                }
                else
                {
                    cleanup();
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception in " + ex.TargetSite.Name, ex);
            }
        }

        /// <summary>
        /// The app id comes from the registration for the inviter URI. With no registration
        /// GetAppIdFor throws, the catch below logs it, and no window opens.
        /// </summary>
        private static void PopExtensionWindow(Conversation conversation)
        {
            try
            {
                string applicationId =
                    CweRegistrations.GetAppIdFor(
                        ((Contact) conversation.Properties[ConversationProperty.Inviter]).Uri);

                ConversationWindow cw = AgentExtensionApp.Automation.GetConversationWindow(conversation);
                NativeMethods.BringWindowToTop(cw.Handle);
                Log.Info("Got conversation window");

                // Opens the extensibility window on every change to Visible, not only the first.
                cw.StateChanged += (sender, args) =>
                                   {
                                       try
                                       {
                                           Log.DebugFormat("CW {0} -> {1}",
                                                           args.OldState,
                                                           args.NewState);

                                           if (args.NewState !=
                                               ConversationWindowState.Visible)
                                           {
                                               return;
                                           }

                                           try
                                           {
                                               Log.Info("Opening extensibility window " +
                                                        applicationId);
                                               cw.BeginOpenExtensibilityWindow(applicationId,
                                                                               ar =>
                                                                               {
                                                                                   try
                                                                                   {
                                                                                       cw
                                                                                           .EndOpenExtensibilityWindow
                                                                                           (ar);
                                                                                       Log.Info
                                                                                           ("Opened extensibility window " +
                                                                                            applicationId);
                                                                                   }
                                                                                   catch (
                                                                                       Exception ex)
                                                                                   {
                                                                                       Log.Error(
                                                                                                 "Exception in " +
                                                                                                 ex.
                                                                                                     TargetSite
                                                                                                     .
                                                                                                     Name,
                                                                                                 ex);
                                                                                   }
                                                                               }, null);
                                           }
                                           catch (Exception ex)
                                           {
                                               Log.Error("Exception in " + ex.TargetSite.Name, ex);
                                           }
                                       }
                                       catch (Exception ex)
                                       {
                                           Log.Error("Exception in " + ex.TargetSite.Name, ex);
                                       }
                                   };
            }
            catch (Exception ex)
            {
                Log.Error("Exception in " + ex.TargetSite.Name, ex);
            }
        }

        /// <summary>
        /// True for a subject with a bracketed part anywhere, or an empty subject. "[Order] help"
        /// gives true; "help" gives false.
        /// </summary>
        private static bool IsConference(string subject)
        {
            Log.Info("Subject: " + subject);

            // Test Subject
            Match subjectMatches = SubjectRegex.Match(subject);

            // Web chats sent as conferences with a customer included in the subject
            // Any conference missing a customer subject line is a test call or personal conference
            return subjectMatches.Success || string.IsNullOrEmpty(subject);
        }

        private static bool NotAChimeQueue(Contact inviter)
        {
            if (inviter == null)
            {
                Log.Error("inviter is null!");
                return true;
            }
            Log.Debug("invited by: " + inviter.Uri);

            // Case-insensitive match, so URIs differing only in case still count as the queue.
            return !AppSettings.QueueUris.Contains(inviter.Uri, StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Clicks the first toast window found, moving the real cursor for the click.
        /// </summary>
        private static void AutoAcceptToast()
        {
            try
            {
                IntPtr toastWindowHandle = NativeMethods.FindWindow("LyncToastWindowClass", null);

                if (toastWindowHandle == IntPtr.Zero)
                {
                    return;
                }

                Log.Debug("ToastWindowHandle: " + toastWindowHandle);

                // Note this needs to be 5,5 (or something close) because that arbitrary point is where the
                // toast window will default to having been "accepted" :/
                var clientPoint = new System.Drawing.Point(5, 5);

                Log.Debug("Trying to click on toast at " + clientPoint);
                NativeMethods.ClickOnPoint(toastWindowHandle, clientPoint);
            }
            catch (Exception ex)
            {
                Log.Error("Exception in " + ex.TargetSite.Name, ex);
            }
        }
    }
}
