using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using LaunchContextWindow.Properties;
using log4net;
using log4net.Config;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Extensibility;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Windows.Threading;
using ClientNotFoundException = Microsoft.Lync.Model.ClientNotFoundException;

namespace LaunchContextWindow
{
    /// <summary>
    /// Process entry point. Holds the one shared LyncClient and Automation, the two timers and the
    /// single-instance mutex. The client and automation are replaced whenever the connection is
    /// rebuilt.
    /// </summary>
    public static class AgentExtensionApp
    {
        /// <summary>
        /// Name of the machine-wide single-instance mutex. Every copy must use the same value, or
        /// two instances can run at once.
        /// </summary>
        private const string MutexKey = "e67bf488-a1bb-466a-8f49-5a2e2f9191ec";

        private const string ContextAppRegKeyLegacy =
            @"Software\Microsoft\Communicator\ContextPackages\";

        private const string ContextAppRegKey2013_15 = @"Software\Microsoft\Office\15.0\Lync\Addins\";
        private const string ContextAppRegKey2016 = @"Software\Microsoft\Office\16.0\Lync\Addins\";
        private const string DashboardRegKey = "{97AD7B8A-3220-4855-8D1E-E70BB0973C4D}";

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()
                                                                           .DeclaringType);

        /// <summary>
        /// One extra tab key is written per entry under each parent path. List order sets the name
        /// suffix, from "Chime Context Tab 0" to "Chime Context Tab 4".
        /// </summary>
        private static readonly List<string> AdditionalTabGuids = new List<string>
                                                                  {
                                                                      "{de00b05f-4cca-4f6c-b0a8-be8d36def7f3}",
                                                                      "{9ff399b0-fbad-4af0-833b-51a1c69edadf}",
                                                                      "{88f4600d-cfc7-41cd-9a27-13e1968665dd}",
                                                                      "{8bdd3de9-dd76-43c6-95fb-ec8817aae478}",
                                                                      "{850a3a7d-85a6-4b0c-a253-dfe9b4822ed6}"
                                                                  };

        private static System.Timers.Timer queueCheckTimer;
        private static System.Timers.Timer lyncCheckTimer;
        /// <summary>
        /// Kept in a static field so the mutex handle stays open, and owned, for the life of the
        /// process.
        /// </summary>
        private static Mutex singleInstanceMutex;

        private static ChimeAgentApp Form;

        public static LyncClient LyncClient { get; private set; }
        public static Automation Automation { get; private set; }
        /// <summary>
        /// Captured on the Main thread. Timer callbacks run on pool threads and use it to rebuild
        /// the client back on this thread.
        /// </summary>
        private static Dispatcher _mainDispatcher;

        /// <summary>
        /// Before KickOffUpdateTimer runs the timer is null, and the new interval is read when the
        /// timer is created.
        /// </summary>
        public static void OnQueueCheckIntervalChanged()
        {
            if (queueCheckTimer != null)
            {
                queueCheckTimer.Interval = AppSettings.QueueCheckInterval;
            }
        }

        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                // Clearing and saving the flag makes the settings upgrade run once, not on every
                // start.
                if (Settings.Default.NeedsUpgrade)
                {
                    Settings.Default.Upgrade();
                    Settings.Default.NeedsUpgrade = false;
                    Settings.Default.Save();
                }

                //Setting the security protocol as TLS 1.2 and 1.1 along with 1.0 since the classic chime site running .NET 1.1 runtime complains.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                // A second instance returns here, before touching logging, the registry or Lync.
                if (IsAlreadyRunning())
                {
                    return;
                }

                // Must be set before the timers start, because LyncCheckTimerOnElapsed invokes on
                // it.
                _mainDispatcher = Dispatcher.CurrentDispatcher;

                XmlConfigurator.Configure();

                AppSettings.TryLoadSettings();

                Log.Info("AgentExtension:Main Starting and will update registry settings now");

                TryCreateRegistryKeys();

                // Blocks until a client is found. If the user cancels, the process exits inside
                // this call.
                LyncClient = GetLyncComRef();
                Log.Info("AgentExtension:Main: Got client");

                SetupClient();
                // Registers queues now instead of waiting a full interval for the first timer
                // tick. Needs LyncClient set above.
                CweRegistrations.CheckQueueMemberships(null, null);

                // Started only after the client exists, since the check timer reads LyncClient on
                // every tick.
                KickOffUpdateTimer();

                Form = new ChimeAgentApp();
                Application.Run(Form);

                // KillEverything calls Environment.Exit, so the finally below runs only when an
                // exception escapes before this point.
                KillEverything();
            }
            finally
            {
                if (Form != null)
                {
                    Form.Dispose();
                }
            }
        }

        /// <summary>
        /// Attaches handlers to the current LyncClient. Each new client from a reconnect needs this
        /// again, and handlers on the old one are not removed.
        /// </summary>
        private static void SetupClient()
        {
            LyncClient.ClientDisconnected += (sender, e) =>
                                             {
                                                 Log.Warn("Lync client disconnected");

                                                 // Get a new instance of the Lync COM reference since the pipe disconnection invalidated the last one
                                                 // If we don't do this Lync will crash
                                                 // It takes a split second for a Lync client to be instantiable, hence the while loop.
                                                 LyncClient = GetLyncComRef();

                                                 // Re-attaches state, conversation and disconnect
                                                 // handlers to the new instance. Without it the new
                                                 // client's events would go unheard.
                                                 SetupClient();
                                             };

            LyncClient.StateChanged += LyncClientOnStateChanged;

            Automation = LyncClient.GetAutomation();

            LyncClient.ConversationManager.ConversationAdded +=
                ConversationHandler.OnConversationAdded;
        }

        /// <summary>
        /// Tries GetClient six times, one second apart (about 6 s), then asks the user. Retry
        /// starts another six attempts. Cancel ends the process, so null is never returned.
        /// </summary>
        private static LyncClient GetLyncComRef()
        {
            LyncClient lyncClient = null;

            while (true)
            {
                // Reset on each outer pass so every Retry gets the full six attempts.
                var retryCount = 0;
                while (lyncClient == null)
                {
                    if (retryCount > 5)
                    {
                        Log.Info("AgentExtension:GetLyncComRef Lync client not located - exceeded max retry attempts");
                        Log.Info("AgentExtension:GetLyncComRef If using Lync2010, please see: https://www.microsoft.com/en-in/download/details.aspx?id=18898");
                        break;
                    }

                    try
                    {
                        retryCount++;
                        lyncClient = LyncClient.GetClient(false);
                    }
                    catch (ClientNotFoundException)
                    {
                        Log.Info("AgentExtension:GetLyncComRef Lync client not located - please verify Lync or Lync SDK is installed");
                        Thread.Sleep(1000);
                    }
                }
                if (lyncClient != null)
                {
                    break;
                }

                // Lync isn't running, so give the user the opportunity to start it.
                // If they exit, we have something better to do than to sit around wasting resources
                DialogResult startLyncResult = MessageBox.Show(
                    "Lync/Skype for Business client not detected.\r\n\r\nPlease start the Lync/Skype for Business and Retry.\nCancel, to close the Agent Assist tool.",
                    "No Lync/Skype for Business Client Found!",
                    MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);

                if (startLyncResult == DialogResult.Cancel)
                {
                    KillEverything();
                }
            }
            return lyncClient;
        }

        /// <summary>
        /// Writes one key set per parent path. CreateKeys catches its own errors, so one failing
        /// path does not stop the others.
        /// </summary>
        private static void TryCreateRegistryKeys()
        {
            try
            {
                CreateKeys(ContextAppRegKeyLegacy);
                CreateKeys(ContextAppRegKey2013_15);
                CreateKeys(ContextAppRegKey2016);
            }
            catch (Exception ex)
            {
                Log.Error("Exception in " + ex.TargetSite.Name, ex);
            }
        }

        /// <summary>
        /// Dashboard values are overwritten on every start, because CreateSubKey opens an existing
        /// key.
        /// </summary>
        private static void CreateKeys(string parentKey)
        {
            try
            {
                RegistryKey rk =
                    Microsoft.Win32.Registry.CurrentUser.CreateSubKey(parentKey + DashboardRegKey);
                if (rk != null)
                {
                    rk.SetValue("DefaultContextPackage", 0, RegistryValueKind.DWord);
                    rk.SetValue("ExtensibilityWindowSize", 2, RegistryValueKind.DWord);
                    // Stored as a plain string value, not an expandable one.
                    rk.SetValue("InternalUrl", @"%AppData%", RegistryValueKind.String);
                    rk.SetValue("ExternalUrl", @"%AppData%", RegistryValueKind.String);
                    rk.SetValue("Name", "Chime Agent Dashboard", RegistryValueKind.String);

                    // Runs only when the dashboard key could be opened or created.
                    AddAdditionalTabKeys(parentKey);
                    rk.Close();
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception in " + ex.TargetSite.Name, ex);
            }
        }

        private static void AddAdditionalTabKeys(string parentKey)
        {
            // Each GUID has its own try, so one failure does not skip the rest.
            for (var index = 0; index < AdditionalTabGuids.Count; index++)
            {
                try
                {
                    // Existing tab keys are left untouched, keeping any values already in them.
                    // Only missing ones are created.
                    RegistryKey subkeyCheck = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(parentKey + AdditionalTabGuids[index]);
                    if (subkeyCheck != null)
                    {
                        subkeyCheck.Close();
                        continue;
                    }
                    RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(parentKey + AdditionalTabGuids[index]);
                    if (rk != null)
                    {
                        rk.SetValue("DefaultContextPackage", 0, RegistryValueKind.DWord);
                        rk.SetValue("ExtensibilityWindowSize", 2, RegistryValueKind.DWord);
                        rk.SetValue("InternalUrl", @"%AppData%", RegistryValueKind.String);
                        rk.SetValue("ExternalUrl", @"%AppData%", RegistryValueKind.String);
                        rk.SetValue("Name", "Chime Context Tab " + index, RegistryValueKind.String);
                        rk.Close();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Exception in " + ex.TargetSite.Name, ex);
                }
            }

        }

        /// <summary>
        /// Rebuild path used by the check timer. Polls up to six more times, 100 ms apart (about
        /// 600 ms), and returns false without attaching handlers if Capabilities stays -1. The
        /// caller ignores the result, and the next tick tries again while the state is Invalid.
        /// </summary>
        private static bool GetLyncClient()
        {
            var retryCount = 0;
            const int maxRetries = 5;
            try
            {
                LyncClient = LyncClient.GetClient(false);
            }
            catch (ClientNotFoundException)
            {
                Log.Info("AgentExtension:GetLyncClient - Failed to get Lync client");
            }
            while ((int) LyncClient.Capabilities == -1)
            {
                retryCount++;
                Thread.Sleep(100);
                LyncClient = LyncClient.GetClient(false);
                if (retryCount > maxRetries)
                {
                    return false;
                }
            }

            // Unlike SetupClient, this handler only logs. Recovery for this instance relies on the
            // 500 ms check timer.
            LyncClient.ClientDisconnected +=
                (sender, e) => { Log.Warn("Lync client disconnected"); };
            LyncClient.StateChanged += LyncClientOnStateChanged;

            Automation = LyncClient.GetAutomation();

            LyncClient.ConversationManager.ConversationAdded +=
                ConversationHandler.OnConversationAdded;
            Log.Info("AgentExtension:GetLyncClient - Got client");
            return true;
        }

        /// <summary>
        /// Sign-out drops all queues and registrations, so the next sign-in rebuilds them from the
        /// server.
        /// </summary>
        private static void LyncClientOnStateChanged(object sender,
                                                     ClientStateChangedEventArgs e)
        {
            Log.InfoFormat("Lync client: {0} -> {1}", e.OldState, e.NewState);
            if (e.NewState == ClientState.SignedOut)
            {
                AppSettings.QueueUris.Clear();
                CweRegistrations.ClearRegistrations();
            }
            if (e.NewState == ClientState.SignedIn)
            {
                CweRegistrations.CheckQueueMemberships(null, null);
            }
        }

        private static bool IsAlreadyRunning()
        {
            bool firstInstance;
            // The calling thread owns the mutex only when firstInstance is true; otherwise the
            // name already existed.
            var m = new Mutex(true, MutexKey, out firstInstance);

            if (!firstInstance)
            {
                return true; // Can't get token --> another instance must be running
            }

            singleInstanceMutex = m;

            return false;
        }

        /// <summary>
        /// System.Timers callbacks run on pool threads. With AutoReset, a slow queue check can
        /// overlap the next tick or a check started from a state change.
        /// </summary>
        private static void KickOffUpdateTimer()
        {
            queueCheckTimer = new System.Timers.Timer
                              {
                                  Interval = AppSettings.QueueCheckInterval,
                                  AutoReset = true
                              };

            queueCheckTimer.Elapsed += CweRegistrations.CheckQueueMemberships;
            queueCheckTimer.Start();

            // Restart client if it becomes disconnected
            lyncCheckTimer = new System.Timers.Timer
                             {
                                 Interval = 500,
                                 AutoReset = true
                             };
            lyncCheckTimer.Elapsed += LyncCheckTimerOnElapsed;
            lyncCheckTimer.Start();
        }

        private static void LyncCheckTimerOnElapsed(object sender,
                                                    ElapsedEventArgs elapsedEventArgs)
        {
            var disconnected = false;
            try
            {
                // Any exception while reading State is treated as a disconnect too.
                if (LyncClient.State == ClientState.Invalid)
                {
                    disconnected = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception in " + ex.TargetSite.Name, ex);
                disconnected = true;
            }

            if (disconnected)
            {
                // Runs GetLyncClient on the Main thread and blocks this timer thread until it
                // returns.
                _mainDispatcher.Invoke(GetLyncClient);
            }
        }

        /// <summary>
        /// Removes the Lync registrations before exiting, and the form is disposed even if that
        /// throws. Environment.Exit never returns.
        /// </summary>
        public static void KillEverything()
        {
            try
            {
                CweRegistrations.ClearRegistrations();
            }
            finally
            {
                if (Form != null)
                {
                    Form.Dispose();
                }
            }

            Environment.Exit(0);
        }

        /// <summary>
        /// Returns null with error null when no URL is set. Returns null with error set when not
        /// signed in or when the request or JSON fails. Otherwise returns the parsed list. A JSON
        /// body of "null" also yields null with no error. CheckQueueMemberships treats null as
        /// "change nothing".
        /// </summary>
        public static List<string> GetQueueUrisFromServer(string serverUrl, out Exception error)
        {
            List<string> queueUris = null;
            error = null;

            if (string.IsNullOrEmpty(serverUrl)) {
                Log.Debug("GetQueueUrisFromServer: no server URL was provided - so can't retrieve queue list - please enter the Chime URL in the settings area");
                return queueUris;  /* null */
            }

            try
            {
                // This throw is caught below and returned through error, not raised to the caller.
                if (LyncClient == null || LyncClient.Self == null ||
                    LyncClient.Self.Contact == null)
                {
                    throw new InvalidOperationException("GetQueueUrisFromServer: Please check that you are signed into Lync\n" +
                        ((LyncClient != null) ? "Lync is " + LyncClient.State : ""));
                }

                using (var webClient = new WebClient())
                {
                    // Gives {serverUrl}/Api/Queues/{contact uri}/uris. The URI is inserted
                    // unescaped, and a trailing slash on serverUrl doubles the separator.
                    var url = string.Format("{0}/Api/Queues/{1}/uris",
                                            serverUrl,
                                            LyncClient.Self.Contact.Uri);

                    Log.Debug("GetQueueUrisFromServer: Trying to retrieve queue uris from API at " + url);

                    var queueUrisJson = webClient.DownloadString(url);

                    try
                    {
                        queueUris = JsonConvert.DeserializeObject<List<string>>(queueUrisJson);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        Log.Error("GetQueueUrisFromServer: Exception in " + ex.TargetSite.Name, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("GetQueueUrisFromServer: Exception in " + ex.TargetSite.Name, ex);
                error = ex;
            }

            return queueUris;
        }

        public static List<string> GetQueueUrisFromServer()
        {
            Exception error;

            // Uses the saved server URL and discards the error.
            return GetQueueUrisFromServer(AppSettings.ChimeServer, out error);
        }
    }
}
