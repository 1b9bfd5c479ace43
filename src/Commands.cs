using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;

namespace ArtisanTracker
{
    /// <summary>
    /// The console command: artisan status | pending [type] | done [type] | debug.
    /// </summary>
    internal static class Commands
    {
        /// <summary>Longer item lists are cut, with a hint to filter them by type.</summary>
        private const int MaxItems = 30;

        internal static void Run(string[] args)
        {
            var console = Console.instance;
            if (Player.m_localPlayer == null)
            {
                console.Print(Lang.T("cmd.enter_world"));
                return;
            }
            string sub = args.Length > 0 ? args[0].ToLowerInvariant() : "";
            if (sub != "status" && sub != "pending" && sub != "done" && sub != "debug")
            {
                console.Print(Lang.T("cmd.usage"));
                return;
            }
            var all = GameStats.CraftAchievements();
            // Debug reports what was read even when that is nothing.
            if (sub == "debug")
            {
                Debug(console, all);
            }
            else if (all.Count == 0)
            {
                console.Print(Lang.T("cmd.no_ach"));
            }
            else if (sub == "status")
            {
                Status(console, all);
            }
            else
            {
                Items(console, sub == "pending", args.Length > 1 ? args[1] : null);
            }
        }

        private static void Status(Console console, List<GameStats.CraftAch> all)
        {
            var tracked = GameStats.Tracked(all);
            console.Print(Lang.T("cmd.status_head"));
            foreach (var a in all)
            {
                console.Print((a == tracked ? " > " : "   ") + a.Id + "  " + a.Display + "  " + GameStats.DoneCount(a)
                    + "/" + a.Reqs.Count + (a.Unlocked ? "  " + Lang.T("cmd.unlocked") : ""));
            }
            console.Print(Lang.T("cmd.status_hint"));
        }

        /// <summary>
        /// The followed list's pending or crafted items by translated name. A type keeps the items
        /// whose recipe makes an item of a type that contains it, ignoring case.
        /// </summary>
        private static void Items(Console console, bool pending, string type)
        {
            HashSet<string> todo, done;
            GameStats.StatusSets(out todo, out done);
            var map = RecipeMap();
            Recipe recipe;
            var names = (pending ? todo : done)
                .Where(n => type == null || (map.TryGetValue(n, out recipe)
                    && recipe.m_item.m_itemType.ToString().IndexOf(type, StringComparison.OrdinalIgnoreCase) >= 0))
                .Select(GameStats.Loc)
                .OrderBy(n => n)
                .ToList();
            console.Print("[Artisan] " + Lang.T(pending ? "cmd.pending" : "cmd.crafted") + " (" + names.Count + ")"
                + (type == null ? "" : Lang.F("cmd.type_contains", type)) + ":");
            foreach (var n in names.Take(MaxItems))
            {
                console.Print("   " + n);
            }
            if (names.Count > MaxItems)
            {
                console.Print(Lang.T("cmd.more"));
            }
        }

        /// <summary>What the plug-in read from the game, for a bug report.</summary>
        private static void Debug(Console console, List<GameStats.CraftAch> all)
        {
            console.Print("[Artisan] debug: " + all.Count + " achievements (id | name | kind | requirements | unlocked)");
            foreach (var a in all)
            {
                console.Print("   " + a.Id + " | " + a.Name + " | " + a.Kind + " | " + a.Reqs.Count + " | " + a.Unlocked);
            }
            var tracked = GameStats.Tracked(all);
            console.Print("   followed: " + (tracked == null ? "-" : tracked.Id));
            console.Print("   recipe map: " + RecipeMap().Count + " recipes");
            console.Print("   crafted: " + string.Join(", ", GameStats.CraftedNames().OrderBy(n => n)));
            console.Print("   eaten: " + string.Join(", ", GameStats.NamesFor("m_foodEatenStats").OrderBy(n => n)));
        }

        /// <summary>
        /// Each item name the game records progress by, mapped to the recipe that makes it. The
        /// first recipe for an item wins.
        /// </summary>
        internal static Dictionary<string, Recipe> RecipeMap()
        {
            var map = new Dictionary<string, Recipe>();
            if (ObjectDB.instance == null)
            {
                return map;
            }
            foreach (var recipe in ObjectDB.instance.m_recipes)
            {
                if (recipe != null && recipe.m_item != null && !map.ContainsKey(recipe.m_item.m_name))
                {
                    map[recipe.m_item.m_name] = recipe;
                }
            }
            return map;
        }
    }

    /// <summary>Registers the command when the game's console starts.</summary>
    [HarmonyPatch(typeof(Console), "Awake")]
    internal static class ConsoleAwakePatch
    {
        private static void Postfix(Console __instance)
        {
            __instance.AddCommand("artisan", Commands.Run);
        }
    }
}
