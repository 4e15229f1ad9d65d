/*
 * Calls the private AgentExtensionApp.TryCreateRegistryKeys and reads the keys it writes under
 * HKEY_CURRENT_USER. Under each of three parent paths, the test expects one dashboard key and one
 * key for each GUID in the private AdditionalTabGuids list.
 */
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace LaunchContextWindow.Tests
{
    public class StartTests
    {
        [Fact]
        public void RegistryKeysHoldTheDashboardAndTheFiveTabsForEachLyncVersion()
        {
            Agent.Call("TryCreateRegistryKeys");

            // Reads the tab GUIDs through reflection, so the test needs no copy of them.
            var tabs = (List<string>) typeof(AgentExtensionApp).GetField("AdditionalTabGuids", BindingFlags.NonPublic | BindingFlags.Static)
                                                               .GetValue(null);
            foreach (string parent in new[] { @"Software\Microsoft\Communicator\ContextPackages\",
                                              @"Software\Microsoft\Office\15.0\Lync\Addins\",
                                              @"Software\Microsoft\Office\16.0\Lync\Addins\" })
            {
                // OpenSubKey returns null if the key is missing, so the GetValue calls below would
                // then throw.
                using (RegistryKey dashboard = Registry.CurrentUser.OpenSubKey(parent + "{97AD7B8A-3220-4855-8D1E-E70BB0973C4D}"))
                {
                    Assert.Equal("Chime Agent Dashboard", dashboard.GetValue("Name"));
                    // The values are compared as integers, not as strings.
                    Assert.Equal(2, dashboard.GetValue("ExtensibilityWindowSize"));
                    Assert.Equal(0, dashboard.GetValue("DefaultContextPackage"));
                    Assert.Equal("%AppData%", dashboard.GetValue("InternalUrl"));
                }
                Assert.Equal(5, tabs.Count);
                // Tab names are numbered by position in the list, so the first GUID is "Chime
                // Context Tab 0".
                for (var index = 0; index < tabs.Count; index++)
                {
                    using (RegistryKey tab = Registry.CurrentUser.OpenSubKey(parent + tabs[index]))
                    {
                        Assert.Equal("Chime Context Tab " + index, tab.GetValue("Name"));
                        Assert.Equal("%AppData%", tab.GetValue("ExternalUrl"));
                    }
                }
            }
        }
    }
}
