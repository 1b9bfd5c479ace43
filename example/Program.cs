// The start: does the host's part and no more. It loads the world, creates the plug-in as the
// loader does (which calls Awake), starts the game's console, then reads typed lines and runs one
// frame after each, printing what the frame drew when it changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using BepInEx;
using UnityEngine;

Game.Load(args.Length > 0 ? args[0] : "stubs/world.txt");
Chainloader.Load(typeof(ArtisanTracker.ArtisanTrackerPlugin));
Engine.Add(new Console());
string shown = "";
string line;
while ((line = System.Console.ReadLine()) != null)
{
    var keys = new List<KeyCode>();
    string[] words = line.Trim().Split(' ', 2);
    string arg = words.Length > 1 ? words[1].Trim() : "";
    try
    {
        switch (words[0])
        {
            case "key": keys.Add(Enum.Parse<KeyCode>(arg, true)); break;
            case "console": Console.instance.Toggle(); break;
            case "run": Console.instance.TryRunCommand(arg); break;
            case "menu":
                InventoryGui.instance.Show();
                InventoryGui.instance.m_recipeList.ForEach(e => System.Console.WriteLine("  menu: " + e));
                break;
            case "craft": (Player.m_localPlayer ?? throw new InvalidOperationException("not in a world")).Craft(arg); break;
            case "eat": (Player.m_localPlayer ?? throw new InvalidOperationException("not in a world")).EatFood(arg); break;
            case "wait": Time.unscaledTime += float.Parse(arg, CultureInfo.InvariantCulture); break;
            case "leave": Player.m_localPlayer = null; break;
            case "enter": Player.m_localPlayer = new Player(); break;
            case "language": PlayerPrefs.SetString("language", arg); break;
            case "": break;
            default:
                System.Console.WriteLine("lines: key NAME | console | run TEXT | menu | craft ITEM | eat ITEM | wait SECONDS | leave | enter | language NAME");
                break;
        }
    }
    catch (Exception e)
    {
        System.Console.WriteLine("(" + words[0] + ": " + e.Message + ")");
    }
    string drawn = string.Join(Environment.NewLine + "| ", Engine.Frame(keys.ToArray()));
    if (drawn != shown)
    {
        shown = drawn;
        System.Console.WriteLine(drawn.Length == 0 ? "| (the screen shows nothing)" : "| " + drawn);
    }
}
