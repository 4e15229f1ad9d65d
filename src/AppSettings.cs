using System.Collections.Generic;
using System.Reflection;
using log4net;
using Microsoft.Lync.Model.Extensibility;

namespace LaunchContextWindow
{
    /// <summary>
    /// Holds the add-on's settings in static fields. Every setter writes the value to the user
    /// settings and saves it straight away.
    /// </summary>
    internal static class AppSettings
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string _chimeServer = "http://chime.example/Chime";
        private static ConversationWindowExtensionSize _cweSize = ConversationWindowExtensionSize.Large;
        private static bool _autoAcceptChats = true;
        private static int _queueCheckInterval = 300000; // 5 min in ms
        private static bool _useContextWindow = true;
        private static bool _replacePrompt = true;
        private static bool _enableSound = true;

        static AppSettings()
        {
            // Starts empty rather than null, and is kept in memory only, never saved.
            QueueUris = new List<string>();
        }

        public static string ChimeServer {
            get {
                return _chimeServer;
            }
            set {
                // The field is set before saving and notifying, so clients told about the change
                // read the new address.
                _chimeServer = value;
                Properties.Settings.Default.ChimeServer = _chimeServer;
                Properties.Settings.Default.Save();
                // inform CWE clients to look at new server
                CweRegistrations.OnChimeUrlChanged();
            }
        }

        public static ConversationWindowExtensionSize CweSize {
            get {
                return _cweSize;
            }
            set {
                _cweSize = value;
                Properties.Settings.Default.CWESize = (int)_cweSize;
                Properties.Settings.Default.Save();
            }
        }

        public static bool AutoAcceptChats {
            get {
                return _autoAcceptChats;
            }
            set {
                _autoAcceptChats = value;
                Properties.Settings.Default.AutoAcceptsChats = _autoAcceptChats;
                Properties.Settings.Default.Save();
            }
        }

        public static int QueueCheckInterval {
            get {
                return _queueCheckInterval;
            }
            set {
                _queueCheckInterval = value;
                // The field is already updated here, so a listener that reads QueueCheckInterval
                // gets the new value even though it has not yet been saved.
                AgentExtensionApp.OnQueueCheckIntervalChanged();
                Properties.Settings.Default.QueueCheckInterval = _queueCheckInterval;
                Properties.Settings.Default.Save();
            }
        }

        public static List<string> QueueUris { get; set; }

        public static bool UseContextWindow {
            get {
                return _useContextWindow;
            }
            set {
                _useContextWindow = value;
                Properties.Settings.Default.UseContextWindow = _useContextWindow;
                Properties.Settings.Default.Save();
            }
        }

        public static bool ReplacePrompt {
            get {
                return _replacePrompt;
            }
            set {
                _replacePrompt = value;
                Properties.Settings.Default.ReplacePrompt = _replacePrompt;
                Properties.Settings.Default.Save();
            }
        }

        public static bool EnableSound {
            get {
                return _enableSound;
            }
            set {
                _enableSound = value;
                Properties.Settings.Default.PlaySound = value;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Each assignment goes through its property setter, so loading also saves every value back
        /// and fires the server and interval change notifications. If one step throws, the values
        /// already assigned stay loaded, the rest keep their defaults, and the error is only
        /// logged.
        /// </summary>
        public static void TryLoadSettings()
        {
            try {
                ChimeServer = Properties.Settings.Default.ChimeServer;
                // Casts back the int that the CweSize setter stores.
                CweSize = (ConversationWindowExtensionSize)Properties.Settings.Default.CWESize;
                AutoAcceptChats = Properties.Settings.Default.AutoAcceptsChats;
                QueueCheckInterval = Properties.Settings.Default.QueueCheckInterval;
                UseContextWindow = Properties.Settings.Default.UseContextWindow;
                ReplacePrompt = Properties.Settings.Default.ReplacePrompt;
                EnableSound = Properties.Settings.Default.PlaySound;
            } catch (System.Exception ex) {
                // The log names the method where the exception was thrown.
                Log.Error("Exception in " + ex.TargetSite.Name, ex);
            }
        }
    }
}
