using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Timers;
using log4net;
using Microsoft.Lync.Model.Extensibility;

namespace LaunchContextWindow
{
    /// <summary>
    /// Maps lowercased queue URI to its app id and Lync registration, so lookups ignore the case of
    /// the URI.
    /// </summary>
    internal static class CweRegistrations
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()
                                                                           .DeclaringType);

        // Mapping: queue_uri -> cweAppId, CweRegistration
        private static readonly ConcurrentDictionary<string, Tuple<string, ApplicationRegistration>>
            Registrations =
                new ConcurrentDictionary<string, Tuple<string, ApplicationRegistration>>();

        // The server can change in the settings dialog, so start over with the registrations
        public static void OnChimeUrlChanged()
        {
            ClearRegistrations();

            // Before Main has a client, the first check is left to Main.
            if (AgentExtensionApp.LyncClient != null)
            {
                CheckQueueMemberships(null, null);
            }
        }

        /// <summary>
        /// A null list from the server leaves registrations and QueueUris unchanged. Example: known
        /// [A, B] with only A registered, and server [A, B, C], registers B and C.
        /// </summary>
        public static void CheckQueueMemberships(object sender, ElapsedEventArgs e)
        {
            // Get queue uris from Chime server
            List<string> latestQueueUris = AgentExtensionApp.GetQueueUrisFromServer();

            if (latestQueueUris == null)
            {
                return;
            }

            // A known queue whose registration failed is added again
            IEnumerable<string> queuesToAdd =
                latestQueueUris.Except(AppSettings.QueueUris.Where(u => Registrations.ContainsKey(u.ToLowerInvariant())));

            // Both queries are lazy and read AppSettings.QueueUris when enumerated in the loops
            // below.
            IEnumerable<string> queuesToRemove = AppSettings.QueueUris.Except(latestQueueUris);

            foreach (
                String uri in queuesToAdd.Where(u => u.StartsWith("sip:", StringComparison.InvariantCultureIgnoreCase)))
            {
                CreateQueueAppRegistration(uri);
            }

            Tuple<string, ApplicationRegistration> tuple;

            foreach (String uri in queuesToRemove)
            {
                try
                {
                    Registrations.TryRemove(uri.ToLowerInvariant(), out tuple);

                    if (tuple != null)
                    {
                        tuple.Item2.RemoveRegistration();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Exception in " + ex.TargetSite.Name, ex);
                }
            }

            // Must stay after both loops. Assigning earlier would make queuesToRemove empty.
            AppSettings.QueueUris = latestQueueUris;
        }

        public static string GetAppIdFor(string uri)
        {
            // Throws KeyNotFoundException when the URI has no registration.
            return Registrations[uri.ToLowerInvariant()].Item1;
        }

        /// <summary>
        /// A failed removal is logged and the rest continue. The dictionary is cleared either way,
        /// so failed removals are forgotten.
        /// </summary>
        public static void ClearRegistrations()
        {
            Log.Debug("Removing Registrations");

            foreach (var reg in Registrations)
            {
                try
                {
                    Log.DebugFormat("Removing registration {0} for {1}", reg.Value.Item1, reg.Key);
                    reg.Value.Item2.RemoveRegistration();
                }
                catch (Exception ex)
                {
                    Log.Error("Exception in " + ex.TargetSite.Name, ex);
                }
            }

            Registrations.Clear();

            AppSettings.QueueUris.Clear();
        }

        private static void CreateQueueAppRegistration(string uri)
        {
            try
            {
                // New braced uppercase GUID per registration, so ids differ on every run.
                string appId = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";

                Log.Info("Creating extensibility window " + appId + " for " + uri);
                ApplicationRegistration appReg = AgentExtensionApp.LyncClient.CreateApplicationRegistration(
                    appId, uri);

                // The same URL, {ChimeServer}/session/QueueSession/{uri}, is used for both
                // internal and external.
                appReg.SetExtensibilityWindowProperties(
                    $"{AppSettings.ChimeServer}/session/QueueSession/{uri}",
                    $"{AppSettings.ChimeServer}/session/QueueSession/{uri}",
                    AppSettings.CweSize);

                // Stored only after AddRegistration succeeds, so a failed queue is retried on the
                // next check.
                appReg.AddRegistration();
                Registrations[uri.ToLowerInvariant()] = new Tuple<string, ApplicationRegistration>(appId, appReg);
            }
            catch (Exception ex)
            {
                Log.Error("Exception in " + ex.TargetSite.Name, ex);
            }
        }
    }
}
