// Stand-in for the game: the player, HUD messages, the profile's stat sets, localization, the
// console, the recipe list, the crafting menu, crafting and eating, and achievements. A world is
// loaded from a text file whose lines the README describes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Player
{
    public static Player m_localPlayer;

    public void Message(MessageHud.MessageType type, string msg)
    {
        System.Console.WriteLine("[HUD " + type + "] " + msg);
    }

    /// <summary>Crafts an item: the profile counts it under the item's name.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Craft(string item)
    {
        Game.instance.GetPlayerProfile().Record(s => s.m_itemCraftStats, item);
    }

    /// <summary>Eats a food: the profile counts it under the food's name.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EatFood(string item)
    {
        Game.instance.GetPlayerProfile().Record(s => s.m_foodEatenStats, item);
    }
}

public class MessageHud
{
    public enum MessageType { TopLeft, Center }
}

/// <summary>The stand-in has no chat window: instance stays null.</summary>
public class Chat
{
    public static Chat instance;

    public bool HasFocus() { return false; }
}

/// <summary>The game's console: commands registered by name, run from a typed line.</summary>
public class Console : MonoBehaviour
{
    public static Console instance;
    private bool m_visible;
    private readonly Dictionary<string, Action<string[]>> m_commands = new Dictionary<string, Action<string[]>>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
    }

    public static bool IsVisible() { return instance != null && instance.m_visible; }

    /// <summary>Opens or closes the console, as its key does.</summary>
    public void Toggle() { m_visible = !m_visible; }

    public void AddCommand(string name, Action<string[]> action) { m_commands[name] = action; }

    public void Print(string text) { System.Console.WriteLine(text); }

    /// <summary>The first word names the command; the others are handed to it.</summary>
    public void TryRunCommand(string line)
    {
        var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        Action<string[]> action;
        if (words.Length > 0 && m_commands.TryGetValue(words[0], out action))
        {
            action(words.Skip(1).ToArray());
        }
        else if (words.Length > 0)
        {
            Print("Unknown command: " + words[0]);
        }
    }
}

public class Localization
{
    public static Localization instance;
    internal readonly Dictionary<string, string> m_words = new Dictionary<string, string>();

    /// <summary>A "$token" becomes its translation; other text stays as it is.</summary>
    public string Localize(string text)
    {
        string word;
        return m_words.TryGetValue(text, out word) ? word : text;
    }
}

public class PlayerStats
{
    public string m_name;
    public Dictionary<string, int> m_itemCraftStats = new Dictionary<string, int>();
    public Dictionary<string, int> m_foodEatenStats = new Dictionary<string, int>();
}

public class PlayerProfile
{
    internal readonly List<PlayerStats> m_playerStats = new List<PlayerStats>();

    internal PlayerStats Stats(string name)
    {
        var stats = m_playerStats.FirstOrDefault(s => s.m_name == name);
        if (stats == null)
        {
            stats = new PlayerStats { m_name = name };
            m_playerStats.Add(stats);
        }
        return stats;
    }

    /// <summary>Counts one more of a stat in the current (first) stat set, then checks the achievements.</summary>
    internal void Record(Func<PlayerStats, Dictionary<string, int>> pick, string stat)
    {
        var stats = pick(m_playerStats.Count > 0 ? m_playerStats[0] : Stats("main"));
        int count;
        stats.TryGetValue(stat, out count);
        stats[stat] = count + 1;
        Achievements.m_instance.Check(m_playerStats);
    }
}

public class Achievements
{
    internal static Achievements m_instance;
    internal readonly List<AchievementList> m_achievementLists = new List<AchievementList>();

    public class AchievementList
    {
        public List<Achievement> m_achievements = new List<Achievement>();
    }

    public class Achievement
    {
        public string m_id;
        public string m_name;
        public bool m_unlocked;
        public List<Trigger> m_itemCraftTriggers = new List<Trigger>();
        public List<Trigger> m_foodEatenTriggers = new List<Trigger>();
    }

    public class Trigger
    {
        public string m_stat;
        public int m_amount;
    }

    /// <summary>An achievement unlocks once one stat set meets all of its triggers.</summary>
    internal void Check(List<PlayerStats> sets)
    {
        foreach (var a in m_achievementLists.SelectMany(l => l.m_achievements))
        {
            a.m_unlocked |= sets.Any(s => Met(a.m_itemCraftTriggers, s.m_itemCraftStats) && Met(a.m_foodEatenTriggers, s.m_foodEatenStats));
        }
    }

    private static bool Met(List<Trigger> triggers, Dictionary<string, int> stats)
    {
        int count;
        return triggers.All(t => stats.TryGetValue(t.m_stat, out count) && count >= t.m_amount);
    }
}

public class ItemDrop
{
    public enum ItemType { Material, Consumable, OneHandedWeapon, TwoHandedWeapon, Bow, Shield, Helmet, Chest, Legs, Shoulder, Utility, Tool, Torch, Ammo, Trophy }

    public string m_name;
    public ItemType m_itemType;
}

public class CraftingStation
{
    public string m_name;
}

public class Recipe
{
    public ItemDrop m_item;
    public CraftingStation m_craftingStation;
    public int m_minStationLevel;
}

public class ObjectDB
{
    public static ObjectDB instance;
    public List<Recipe> m_recipes = new List<Recipe>();
}

/// <summary>The crafting menu: one entry a recipe, by its translated name.</summary>
public class InventoryGui
{
    public static InventoryGui instance;
    public readonly List<string> m_recipeList = new List<string>();

    public void Show()
    {
        m_recipeList.Clear();
        ObjectDB.instance.m_recipes.ForEach(AddRecipeToList);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddRecipeToList(Recipe recipe)
    {
        m_recipeList.Add(Localization.instance.Localize(recipe.m_item.m_name));
    }
}

public class Game
{
    public static Game instance;
    private readonly PlayerProfile m_playerProfile = new PlayerProfile();

    public PlayerProfile GetPlayerProfile() { return m_playerProfile; }

    /// <summary>Loads a world from its file and puts the player in it.</summary>
    public static void Load(string path)
    {
        instance = new Game();
        Localization.instance = new Localization();
        ObjectDB.instance = new ObjectDB();
        InventoryGui.instance = new InventoryGui();
        Achievements.m_instance = new Achievements();
        var group = new Achievements.AchievementList();
        Achievements.m_instance.m_achievementLists.Add(group);
        foreach (var line in File.ReadAllLines(path))
        {
            var w = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
            {
                continue;
            }
            switch (w[0])
            {
                case "text":
                    Localization.instance.m_words[w[1]] = string.Join(" ", w.Skip(2));
                    break;
                case "recipe":
                    ObjectDB.instance.m_recipes.Add(new Recipe
                    {
                        m_item = new ItemDrop { m_name = w[1], m_itemType = Enum.Parse<ItemDrop.ItemType>(w[2]) },
                        m_craftingStation = w[3] == "-" ? null : new CraftingStation { m_name = w[3] },
                        m_minStationLevel = int.Parse(w[4])
                    });
                    break;
                case "achievement":
                    var a = new Achievements.Achievement { m_id = w[1], m_name = w[2] };
                    (w[3] == "food" ? a.m_foodEatenTriggers : a.m_itemCraftTriggers).AddRange(
                        Counts(w, 4).Select(c => new Achievements.Trigger { m_stat = c.Key, m_amount = c.Value }));
                    group.m_achievements.Add(a);
                    break;
                case "crafted":
                case "eaten":
                    var stats = instance.m_playerProfile.Stats(w[1]);
                    foreach (var c in Counts(w, 2))
                    {
                        (w[0] == "eaten" ? stats.m_foodEatenStats : stats.m_itemCraftStats)[c.Key] = c.Value;
                    }
                    break;
                default:
                    throw new FormatException("Unknown line in " + path + ": " + line);
            }
        }
        Achievements.m_instance.Check(instance.m_playerProfile.m_playerStats);
        Player.m_localPlayer = new Player();
    }

    /// <summary>"NAME:COUNT" words from the given one on.</summary>
    private static IEnumerable<KeyValuePair<string, int>> Counts(string[] words, int from)
    {
        return words.Skip(from).Select(p => new KeyValuePair<string, int>(
            p.Substring(0, p.LastIndexOf(':')), int.Parse(p.Substring(p.LastIndexOf(':') + 1))));
    }
}
