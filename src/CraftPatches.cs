using System.Collections.Generic;
using System.Linq;
using HarmonyLib;

namespace ArtisanTracker
{
    /// <summary>Marks each recipe of the followed list in the crafting menu, pending or crafted.</summary>
    [HarmonyPatch(typeof(InventoryGui), "AddRecipeToList")]
    internal static class RecipeListPatch
    {
        private static void Postfix(InventoryGui __instance, Recipe recipe)
        {
            HashSet<string> pending, done;
            if (!ArtisanTrackerPlugin.MarkPendingInMenu.Value || !GameStats.StatusSets(out pending, out done))
            {
                return;
            }
            string name = recipe.m_item.m_name;
            string mark = pending.Contains(name) ? ArtisanTrackerPlugin.PendingMarker.Value
                        : done.Contains(name) ? ArtisanTrackerPlugin.CraftedMarker.Value : "";
            if (!string.IsNullOrEmpty(mark))
            {
                __instance.m_recipeList[__instance.m_recipeList.Count - 1] += " " + mark;
            }
        }
    }

    [HarmonyPatch(typeof(Player), "Craft")]
    internal static class CraftPatch
    {
        private static void Postfix(Player __instance, string item)
        {
            Counted(__instance, "craft", item);
        }

        /// <summary>
        /// After a craft or a meal the panel refreshes at once. With ShowPopup on, a notice names the
        /// item and each achievement of that kind it counts for, with the progress after it.
        /// </summary>
        internal static void Counted(Player player, string kind, string item)
        {
            Panel.MarkDirty();
            if (!ArtisanTrackerPlugin.ShowPopup.Value)
            {
                return;
            }
            foreach (var a in GameStats.CraftAchievements().Where(a => a.Kind == kind && a.Reqs.Any(r => r.Stat == item)))
            {
                player.Message(MessageHud.MessageType.TopLeft,
                    Lang.F("popup.counts", GameStats.Loc(item), a.Display, GameStats.DoneCount(a), a.Reqs.Count));
            }
        }
    }
}
