/*
 * Sets up the mod when the game loads it: binds each setting into a static config entry that the
 * other classes read live, applies the Harmony patches, and hands every frame's Update and OnGUI
 * to the panel. The static fields are shared state and stay null until Awake has run.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace ArtisanTracker
{
    /// <summary>
    /// Tracks progress towards the game's crafting achievements: a progress panel,
    /// console commands and crafting marks in the crafting menu.
    /// </summary>
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class ArtisanTrackerPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// The GUID also serves as the id of the Harmony instance created in Awake.
        /// </summary>
        public const string PluginGuid = "com.obdaren.artisantracker";
        public const string PluginName = "Artisan Tracker";
        public const string PluginVersion = "1.2.0";

        internal static ManualLogSource Log;

        internal static ConfigEntry<KeyCode> SummaryKey;
        internal static ConfigEntry<bool> MarkPendingInMenu;
        internal static ConfigEntry<string> PendingMarker;
        internal static ConfigEntry<string> CraftedMarker;
        internal static ConfigEntry<bool> ShowPopup;
        internal static ConfigEntry<string> TrackedAchievement;
        internal static ConfigEntry<int> PanelFontSize;
        internal static ConfigEntry<string> Language;
        internal static ConfigEntry<bool> VerboseLogging;

        /// <summary>
        /// Info and Warn write nothing unless VerboseLogging is on, and nothing at all before Awake
        /// has bound that entry and set Log.
        /// </summary>
        internal static void Info(string msg) { if (VerboseLogging != null && VerboseLogging.Value && Log != null) { Log.LogInfo(msg); } }
        internal static void Warn(string msg) { if (VerboseLogging != null && VerboseLogging.Value && Log != null) { Log.LogWarning(msg); } }

        private void Awake()
        {
            Log = Logger;
            VerboseLogging = Config.Bind("Debug", "VerboseLogging", false,
                "Write diagnostic messages to the BepInEx log. Leave off unless you are reporting a bug.");
            // Only Auto, English or Spanish are accepted; Lang treats any value other than English
            // or Spanish as Auto and then follows the game's saved language.
            Language = Config.Bind("General", "Language", "Auto",
                new ConfigDescription("Language of the mod's own texts. Auto follows the game's language.",
                    new AcceptableValueList<string>("Auto", "English", "Spanish")));
            SummaryKey = Config.Bind("General", "SummaryKey", KeyCode.F8,
                "Key that opens the progress panel. Each press moves to the next crafting list and the last press closes it.");
            PanelFontSize = Config.Bind("General", "PanelFontSize", 15,
                "Font size of the progress panel (scaled with the screen resolution).");
            ShowPopup = Config.Bind("General", "ShowPopup", false,
                "Show a notice whenever you craft an item that counts for an achievement.");
            MarkPendingInMenu = Config.Bind("General", "MarkPendingInMenu", false,
                "Mark items in the crafting menu that count for the followed achievement.");
            PendingMarker = Config.Bind("General", "PendingMarker", "[ ]",
                "Text added to items you STILL NEED to craft (empty = no mark). Do not start with a space.");
            CraftedMarker = Config.Bind("General", "CraftedMarker", "[✓]",
                "Text added to items you HAVE ALREADY crafted (empty = no mark). Do not start with a space.");
            // GameStats.Tracked splits this on '|', trims each part and looks for it as a
            // case-insensitive substring of an achievement's id, name or translated name. The
            // first achievement with any hit wins; with no hit it falls back to the one with the
            // most requirements.
            TrackedAchievement = Config.Bind("General", "TrackedAchievement", "artisan|artesano",
                "Keywords (separated by |) that pick which achievement list is followed for the menu marks. " +
                "Matched against the achievement id, name and translated name. Use 'artisan status' in the console to see the ids.");

            // PatchAll applies the attribute-marked patches of this assembly;
            // EatFoodPatch.TryApply is then given the same Harmony instance.
            var harmony = new Harmony(PluginGuid);
            harmony.PatchAll();
            EatFoodPatch.TryApply(harmony);
        }

        private void Update()
        {
            // Tick handles the keys and rebuilds the panel's text; OnGUI below only draws what
            // Tick last built.
            Panel.Tick();
        }

        private void OnGUI()
        {
            Panel.Draw();
        }
    }
}
