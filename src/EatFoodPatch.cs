using HarmonyLib;

namespace ArtisanTracker
{
    /// <summary>
    /// Patches the player's eat-food method, found by name, so that an open food list refreshes at
    /// once after a meal and a meal that counts shows its notice. Where the game has no such method,
    /// the rest of the plug-in still works.
    /// </summary>
    internal static class EatFoodPatch
    {
        internal static void TryApply(Harmony harmony)
        {
            var method = AccessTools.Method(typeof(Player), "EatFood");
            if (method == null)
            {
                ArtisanTrackerPlugin.Warn("Player.EatFood not found: food lists refresh every 1.5 s only.");
                return;
            }
            harmony.Patch(method, postfix: new HarmonyMethod(typeof(EatFoodPatch), nameof(Postfix)));
        }

        private static void Postfix(Player __instance, string item)
        {
            CraftPatch.Counted(__instance, "food", item);
        }
    }
}
