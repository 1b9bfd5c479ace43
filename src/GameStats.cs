using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ArtisanTracker
{
    /// <summary>
    /// Read-only access to the game's own progress data.
    /// Private state is read through reflection by field name.
    /// </summary>
    internal static class GameStats
    {
        /// <summary>
        /// One requirement of an achievement. Stat is the recipe name looked up in the totals, and
        /// Amount is the count needed. Met treats an Amount of zero or less as 1.
        /// </summary>
        internal class Req
        {
            public string Stat;
            public float Amount;
        }

        /// <summary>
        /// One achievement read from the game. Reqs holds one entry per trigger that has a
        /// non-empty stat, so it is never empty once the achievement is added to the list.
        /// </summary>
        internal class CraftAch
        {
            public string Id;
            public string Name;
            public string Display;
            public bool Unlocked;
            public string Kind;            // which stat the recipes count: "craft" or "food"
            public List<Req> Reqs = new List<Req>();
        }

        // (kind, triggers field, stats field) — food achievements are EatFood recipes, the rest
        // count ItemCraft stats. Both kinds appear in the same Achievements.m_achievementLists.
        private static readonly string[][] Kinds =
        {
            new[] { "craft", "m_itemCraftTriggers", "m_itemCraftStats" },
            new[] { "food",  "m_foodEatenTriggers", "m_foodEatenStats" }
        };

        /// <summary>
        /// DeclaredOnly makes each step of the base-type walk in Get see only its own fields.
        /// Static is included so the m_instance singleton field is found.
        /// </summary>
        private const BindingFlags Any =
            BindingFlags.Public | BindingFlags.NonPublic
          | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Tracked runs on every panel refresh and status query, so the fallback notice is written
        /// at most once per session.
        /// </summary>
        private static bool _fallbackLogged;

        /// <summary>Walk up the class hierarchy looking for a field by name.</summary>
        internal static object Get(object obj, string name)
        {
            // Null in gives null out, so callers can chain Get calls and check only the final
            // result.
            if (obj == null)
            {
                return null;
            }
            // The nearest declaration wins: a field in a derived type hides a base field with the
            // same name.
            for (var t = obj.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Any);
                if (f != null)
                {
                    // A field that exists but cannot be read is treated the same as a missing
                    // field.
                    try
                    {
                        return f.GetValue(obj);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        private static float ToFloat(object o)
        {
            try
            {
                // Null and non-convertible values count as 0, which never satisfies a requirement
                // because Met needs at least 1.
                return o == null ? 0f : Convert.ToSingle(o);
            }
            catch (Exception)
            {
                return 0f;
            }
        }

        /// <summary>The game's own translated name for a token. Falls back to the token itself.</summary>
        internal static string Loc(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return token;
            }
            // Before the game creates its Localization instance, the raw token is shown.
            return Localization.instance == null ? token : Localization.instance.Localize(token);
        }

        /// <summary>
        /// Best value for each stat across all of the profile's stat sets.
        /// </summary>
        internal static Dictionary<string, float> Totals(string statField)
        {
            // Each stat takes the highest value across the sets, not the sum: sets with 3 and 5
            // give 5. With no profile or stats the result is empty and every requirement reads as
            // unmet.
            var totals = new Dictionary<string, float>();
            var profile = Game.instance != null ? Game.instance.GetPlayerProfile() : null;
            if (profile == null)
            {
                return totals;
            }
            var stats = Get(profile, "m_playerStats") as IEnumerable;
            if (stats == null)
            {
                return totals;
            }
            foreach (var ps in stats)
            {
                var dict = Get(ps, statField) as IDictionary;
                if (dict == null)
                {
                    continue;
                }
                foreach (DictionaryEntry e in dict)
                {
                    var recipe = e.Key as string;
                    if (recipe == null)
                    {
                        continue;
                    }
                    float v = ToFloat(e.Value);
                    float max;
                    // The first value seen for a recipe is always stored, even 0; later sets
                    // replace it only when they are higher.
                    if (!totals.TryGetValue(recipe, out max) || v > max)
                    {
                        totals[recipe] = v;
                    }
                }
            }
            return totals;
        }

        internal static Dictionary<string, float> CraftedTotals()
        {
            return Totals("m_itemCraftStats");
        }

        /// <summary>The progress dictionary an achievement's recipes are counted in.</summary>
        internal static Dictionary<string, float> TotalsFor(CraftAch ach)
        {
            // An unknown Kind falls back to the crafting stats.
            foreach (var k in Kinds)
            {
                if (k[0] == ach.Kind)
                {
                    return Totals(k[2]);
                }
            }
            return Totals("m_itemCraftStats");
        }

        /// <summary>
        /// This counts any recipe with a positive total, whatever the requirement's Amount. A
        /// recipe made once appears here even when a requirement of 3 is still pending.
        /// </summary>
        internal static HashSet<string> CraftedNames()
        {
            var set = new HashSet<string>(StringComparer.Ordinal);
            foreach (var kv in CraftedTotals())
            {
                if (kv.Value > 0f)
                {
                    set.Add(kv.Key);
                }
            }
            return set;
        }

        /// <summary>Every recipe name that has a positive value under the given stat's progress.</summary>
        internal static HashSet<string> NamesFor(string statField)
        {
            var set = new HashSet<string>(StringComparer.Ordinal);
            foreach (var kv in Totals(statField))
            {
                if (kv.Value > 0f)
                {
                    set.Add(kv.Key);
                }
            }
            return set;
        }

        /// <summary>
        /// A stat that is absent is unmet. An Amount of 0 still needs at least 1. An Amount of 3
        /// with a best value of 2 is unmet.
        /// </summary>
        internal static bool Met(Dictionary<string, float> crafted, Req r)
        {
            float max;
            if (!crafted.TryGetValue(r.Stat, out max))
            {
                return false;
            }
            return max >= (r.Amount > 0f ? r.Amount : 1f);
        }

        /// <summary>How many of an achievement's requirements are met.</summary>
        internal static int DoneCount(CraftAch ach)
        {
            var totals = TotalsFor(ach);
            return ach.Reqs.Count(r => Met(totals, r));
        }

        /// <summary>
        /// Every crafting and food achievement the game defines, read from its achievement lists.
        /// </summary>
        internal static List<CraftAch> CraftAchievements()
        {
            var list = new List<CraftAch>();
            // The type is found by name in the assembly that holds Player. If it is not there, the
            // result is an empty list.
            var achType = typeof(Player).Assembly.GetType("Achievements");
            if (achType == null)
            {
                return list;
            }
            // The static singleton stays null until the game creates it. Get then yields null and
            // the result is an empty list.
            var inst = achType.GetField("m_instance", Any);
            object instance = null;
            if (inst != null)
            {
                try
                {
                    instance = inst.GetValue(null);
                }
                catch (Exception)
                {
                }
            }
            var lists = Get(instance, "m_achievementLists") as IEnumerable;
            if (lists == null)
            {
                return list;
            }
            foreach (var group in lists)
            {
                var achs = Get(group, "m_achievements") as IEnumerable;
                if (achs == null)
                {
                    continue;
                }
                foreach (var a in achs)
                {
                    // A group can mix kinds. Pick whichever trigger list this achievement uses.
                    foreach (var k in Kinds)
                    {
                        var triggers = Get(a, k[1]) as IEnumerable;
                        if (triggers == null)
                        {
                            continue;
                        }
                        // Each kind whose trigger list yields stats produces its own entry for the
                        // same achievement.
                        var ca = new CraftAch { Kind = k[0] };
                        foreach (var t in triggers)
                        {
                            var rid = Get(t, "m_stat") as string;
                            if (string.IsNullOrEmpty(rid))
                            {
                                continue;
                            }
                            ca.Reqs.Add(new Req { Stat = rid, Amount = ToFloat(Get(t, "m_amount")) });
                        }
                        // Achievements without usable stat triggers are left out, so only crafting
                        // and food achievements remain.
                        if (ca.Reqs.Count == 0)
                        {
                            continue;
                        }
                        ca.Id = Get(a, "m_id") as string ?? "?";
                        ca.Name = Get(a, "m_name") as string ?? ca.Id;
                        ca.Display = Loc(ca.Name);
                        var unlocked = Get(a, "m_unlocked");
                        // Anything other than a boxed true counts as locked.
                        ca.Unlocked = unlocked is bool && (bool)unlocked;
                        list.Add(ca);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// The achievement list to track. Prefers one whose name or id matches
        /// TrackedAchievement; otherwise falls back to the list with the most tiers.
        /// </summary>
        internal static CraftAch Tracked(List<CraftAch> all)
        {
            if (all == null || all.Count == 0)
            {
                return null;
            }
            // The default "artisan|artesano" splits into two keys, and blank pieces are dropped.
            // An empty setting gives no keys and always leads to the fallback.
            var keys = (ArtisanTrackerPlugin.TrackedAchievement.Value ?? "")
                .Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(k => k.Trim())
                .Where(k => k.Length > 0)
                .ToArray();
            // The outer loop runs over achievements, so list order beats key order: the first
            // achievement matching any key wins. Matching is case-insensitive.
            foreach (var a in all)
            {
                foreach (var k in keys)
                {
                    if (Has(a.Id, k) || Has(a.Name, k) || Has(a.Display, k))
                    {
                        return a;
                    }
                }
            }
            // No match: use the biggest list rather than guess silently.
            CraftAch fallback = all.OrderByDescending(a => a.Reqs.Count).First();
            // Warn also writes only when VerboseLogging is on.
            if (!_fallbackLogged)
            {
                _fallbackLogged = true;
                ArtisanTrackerPlugin.Warn("No achievement matches '" + ArtisanTrackerPlugin.TrackedAchievement.Value
                    + "'. Using the largest one: " + fallback.Id + " (" + fallback.Reqs.Count
                    + " items). Adjust TrackedAchievement in the config.");
            }
            return fallback;
        }

        private static bool Has(string s, string kw)
        {
            return s != null && s.IndexOf(kw, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Pending / done recipe names of the achievement that is actually being followed.
        /// Returns false, leaving the out-parameters empty, when there is nothing to follow.
        /// </summary>
        internal static bool StatusSets(out HashSet<string> pending, out HashSet<string> done)
        {
            // Both sets are created before any early return, so callers never receive null.
            pending = new HashSet<string>(StringComparer.Ordinal);
            done = new HashSet<string>(StringComparer.Ordinal);
            var ach = Tracked(CraftAchievements());
            if (ach == null)
            {
                return false;
            }
            var totals = TotalsFor(ach);
            foreach (var r in ach.Reqs)
            {
                if (Met(totals, r))
                {
                    done.Add(r.Stat);
                }
                else
                {
                    pending.Add(r.Stat);
                }
            }
            return true;
        }
    }
}
