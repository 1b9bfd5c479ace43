// Stand-in for the Unity engine: key presses, the clock, the screen, PlayerPrefs, the IMGUI calls
// and a frame loop. Its "renderer" keeps the text that the last Repaint drew, in drawing order.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Escape, Return, Space, Tab, Home, End, PageUp, PageDown, LeftArrow, RightArrow, UpArrow, DownArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return Down.Contains(key); }
    }

    public static class Time
    {
        /// <summary>Seconds since start; the host moves it on.</summary>
        public static float unscaledTime;
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value; }
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) { return Math.Min(Math.Max(value, min), max); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
    }

    public record struct Rect(float x, float y, float width, float height);

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
    }

    public enum HideFlags { None, HideAndDontSave }

    /// <summary>The renderer keeps text only, so a texture holds no pixels.</summary>
    public class Texture2D
    {
        public HideFlags hideFlags;

        public Texture2D(int width, int height) { }
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public bool richText;
        public bool wordWrap;
        public int fontSize;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
            richText = other.richText;
            wordWrap = other.wordWrap;
            fontSize = other.fontSize;
        }
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle();
        public GUIStyle label = new GUIStyle();
    }

    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent();
        public string text = "";
    }

    public enum EventType { Layout, Repaint }

    public class Event
    {
        public static Event current;
        public EventType type;
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
        internal static readonly List<string> Drawn = new List<string>();

        public static void Box(Rect position, GUIContent content, GUIStyle style) { Draw(content.text, style); }
        public static void Label(Rect position, string text, GUIStyle style) { Draw(text, style); }

        private static void Draw(string text, GUIStyle style)
        {
            // Only what Repaint paints reaches the screen; rich-text tags style the text and are not shown.
            if (Event.current != null && Event.current.type == EventType.Repaint && !string.IsNullOrEmpty(text))
            {
                Drawn.Add(style.richText ? Regex.Replace(text, "</?(b|i|color|size)(=[^>]*)?>", "") : text);
            }
        }
    }

    public class MonoBehaviour
    {
    }

    /// <summary>The engine's own loop over the behaviours in the scene.</summary>
    public static class Engine
    {
        private static readonly List<MonoBehaviour> Scene = new List<MonoBehaviour>();

        /// <summary>Adds a behaviour to the scene, and the engine calls its Awake.</summary>
        public static void Add(MonoBehaviour behaviour)
        {
            Scene.Add(behaviour);
            Call(behaviour, "Awake");
        }

        /// <summary>
        /// One frame with the given keys down: Update, then OnGUI for Layout and for Repaint.
        /// Returns the text that the Repaint drew.
        /// </summary>
        public static List<string> Frame(params KeyCode[] keys)
        {
            Input.Down.UnionWith(keys);
            Scene.ForEach(b => Call(b, "Update"));
            Input.Down.Clear();
            Event.current = new Event { type = EventType.Layout };
            Scene.ForEach(b => Call(b, "OnGUI"));
            GUI.Drawn.Clear();
            Event.current = new Event { type = EventType.Repaint };
            Scene.ForEach(b => Call(b, "OnGUI"));
            Event.current = null;
            return new List<string>(GUI.Drawn);
        }

        private static void Call(MonoBehaviour behaviour, string message)
        {
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(behaviour, null);
            }
        }
    }
}
