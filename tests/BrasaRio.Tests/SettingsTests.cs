/*
 * Exercises the static SettingsLauncher.Settings store through its public calls and, for mod state
 * and selected server, by reading settings.json back from the test output folder. Nickname tests
 * check that blank names and case-only duplicates are rejected, that ids grow and the list runs
 * newest first, and that the last-used nickname follows renames and removals. The last test checks
 * that default manifests are added only once.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;
using Settings = SettingsLauncher.Settings;

namespace BrasaRio.Tests
{
    /// <summary>
    /// Settings is static and keeps settings.json beside the test assembly, so each test uses
    /// names of its own and puts back what it changes.
    /// </summary>
    public class SettingsTests
    {
        private static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.json");

        /// <summary>
        /// Eight hex digits of a fresh GUID, such as Nick_3f9a0c12, keep names from clashing with
        /// saved ones or with other tests.
        /// </summary>
        private static string NewName() => "Nick_" + Guid.NewGuid().ToString("N").Substring(0, 8);

        private static JsonElement ReadConfig() => JsonDocument.Parse(File.ReadAllText(ConfigPath)).RootElement;

        [Fact]
        public void AddNickname_IgnoresBlankNamesAndCaseDuplicates_AndGivesGrowingIds()
        {
            string first = NewName(), second = NewName();
            // Counting before the calls lets the test pass whatever nicknames settings.json
            // already holds.
            int before = Settings.GetNicknames().Count;

            Settings.AddNickname("   ");
            Settings.AddNickname(first);
            Settings.AddNickname(first.ToUpperInvariant());
            Settings.AddNickname(second);

            var nicknames = Settings.GetNicknames();
            Assert.Equal(before + 2, nicknames.Count);
            Assert.True(nicknames.Single(n => n.Name == second).id > nicknames.Single(n => n.Name == first).id);
            // Index 0 holding the last name added means GetNicknames lists newest first.
            Assert.Equal(second, nicknames[0].Name);

            Settings.RemoveNickname(first);
            Settings.RemoveNickname(second);
        }

        [Fact]
        public void LastUsedNickname_UpdateAndRemove_FollowTheNameRules()
        {
            string first = NewName(), second = NewName(), renamed = NewName();
            Settings.AddNickname(first);
            Settings.AddNickname(second);

            Settings.SetLastUsedNickname(first);
            Assert.Equal(first, Settings.GetLastUsedNickname());

            // Renaming onto a name that differs from an existing one only by case is refused, so
            // first is still listed.
            Settings.UpdateNickname(first, second.ToLowerInvariant());
            Assert.Contains(Settings.GetNicknames(), n => n.Name == first);

            Settings.UpdateNickname(first, renamed);
            // Renaming the last-used nickname moves the last-used value to the new name.
            Assert.Equal(renamed, Settings.GetLastUsedNickname());

            Settings.RemoveNickname(renamed);
            Settings.RemoveNickname(second);
            Assert.DoesNotContain(Settings.GetNicknames(), n => n.Name == renamed || n.Name == second);
            // Removing the last-used nickname leaves it as an empty string.
            Assert.Equal(string.Empty, Settings.GetLastUsedNickname());
        }

        [Fact]
        public void SetModStateAndSetLastSelectedServer_AreWrittenToSettingsJson()
        {
            // First throws if every mod is already enabled, which fails the test before anything
            // is written.
            var mod = Settings.GetMods().First(m => !m.IsEnabled);
            try
            {
                Settings.SetModState(mod.Name, true);
                Settings.SetLastSelectedServer(Settings.ServerType.NewEra);

                var config = ReadConfig();
                // The enum is stored by its name, not its number.
                Assert.Equal("NewEra", config.GetProperty("LastSelectedServer").GetString());
                var saved = config.GetProperty("Mods").EnumerateArray().Single(m => m.GetProperty("Name").GetString() == mod.Name);
                Assert.True(saved.GetProperty("IsEnabled").GetBoolean());
            }
            finally
            {
                // The finally block sets the mod back to disabled and the server to Classic, even
                // when an assertion failed.
                Settings.SetModState(mod.Name, false);
                Settings.SetLastSelectedServer(Settings.ServerType.Classic);
            }
        }

        [Fact]
        public void GetActiveManifests_AddsItsTwoDefaultManifestsOnce()
        {
            Settings.GetActiveManifests();
            // The second call is the one checked, so a default added on every call would show up
            // twice.
            var manifests = Settings.GetActiveManifests();

            Assert.Single(manifests, m => m == Settings.url + "/cleo-sf-manifest.json");
            Assert.Single(manifests, m => m == Settings.url + "/addons-manifest.json");
        }
    }
}
