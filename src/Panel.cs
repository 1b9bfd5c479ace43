/*
 * Shows achievement progress as a paged, multi-column IMGUI overlay. Tick reads the keys every
 * frame, moves _index through the ordered achievement lists and the page number, and rebuilds the
 * title, tab row and text lines through Refresh and Build when marked dirty or every 1.5 seconds.
 * Draw works only on Repaint and lays the cached lines out in columns; it also computes the page
 * count that Tick then uses to clamp the page number. The two communicate only through these
 * static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace ArtisanTracker
{
    /// <summary>
    /// Full-screen progress list (IMGUI).
    ///
    /// One list is shown at a time. SummaryKey cycles through the lists
    /// (followed list first) and closes the panel after the last one,
    /// and the arrow keys (or PgUp/PgDn) turn pages within the current list.
    /// </summary>
    internal static class Panel
    {
        /// <summary>
        /// One bucket of requirements that share a station and a station level.
        /// </summary>
        private class Group
        {
            public string Name;       // translated name, for display
            public int Level;         // required station level, 0 = base (no level)
            public int Total;
            public int Done;
            public int MissingCount { get { return Total - Done; } }
            public List<string> Missing = new List<string>();      // sorted display names
        }

        /// <summary>
        /// Position in the list returned by Ordered; stepping past the last list makes Refresh
        /// close the panel.
        /// </summary>
        private static int _index = -1;       // -1 = panel closed
        /// <summary>
        /// Written by Draw from the current layout and read by Tick, so Tick clamps against the
        /// page count of the last drawn frame.
        /// </summary>
        private static int _pages = 1;
        private static int _pageNo = 0;
        private static string _title = "";
        private static string _tabs = "";
        private static List<string> _lines = new List<string>();
        /// <summary>
        /// Set by MarkDirty or a SummaryKey press; forces a rebuild on the next Tick instead of
        /// waiting for _nextRefresh.
        /// </summary>
        private static bool _dirty;
        private static float _nextRefresh;

        private static GUIStyle _label;
        private static GUIStyle _box;
        private static Texture2D _bg;

        public static void MarkDirty()
        {
            _dirty = true;
        }

        public static void Tick()
        {
            if (Player.m_localPlayer == null)
            {
                _index = -1;             // a new character must not open an old page
                return;
            }
            // Typing in the console or chat must not open or cycle the panel.
            bool typing = Console.IsVisible() || (Chat.instance != null && Chat.instance.HasFocus());

            if (!typing && Input.GetKeyDown(ArtisanTrackerPlugin.SummaryKey.Value))
            {
                // Example with three lists: closed (-1), then 0, 1, 2, then 3, which Refresh finds
                // out of range and turns back into -1, closing the panel.
                _index++;
                _pageNo = 0;
                // Only the first press checks for data; later out-of-range indexes are caught in
                // Refresh.
                if (_index == 0 && GameStats.CraftAchievements().Count == 0)
                {
                    _index = -1;         // nothing to show yet
                    Player.m_localPlayer.Message(MessageHud.MessageType.Center, Lang.T("panel.nodata"));
                    return;
                }
                _dirty = true;
            }
            if (_index < 0)
            {
                return;
            }

            // Paging keys are ignored while typing in the console or chat.
            if (!typing)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    _index = -1;
                    return;
                }
                if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.PageDown))
                {
                    _pageNo++;
                }
                if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.PageUp))
                {
                    _pageNo--;
                }
                if (Input.GetKeyDown(KeyCode.Home))
                {
                    _pageNo = 0;
                }
                // The upper bound is the last drawn page count; Draw clamps again in case the list
                // got shorter since.
                _pageNo = Mathf.Clamp(_pageNo, 0, Mathf.Max(0, _pages - 1));
            }

            // The periodic rebuild keeps counts current while the player crafts with the panel
            // open.
            if (_dirty || Time.unscaledTime >= _nextRefresh)
            {
                Refresh();
            }
        }

        private static List<GameStats.CraftAch> Ordered()
        {
            var all = GameStats.CraftAchievements();
            var tracked = GameStats.Tracked(all);
            // Tracked returns an element of this same list, so the reference comparison puts the
            // followed list first; the rest go by most requirements, then by id.
            return all.OrderBy(a => a == tracked ? 0 : 1)
                      .ThenByDescending(a => a.Reqs.Count)
                      .ThenBy(a => a.Id)          // tie-break
                      .ToList();
        }

        private static void Refresh()
        {
            // Cleared and rescheduled before building, so the next periodic rebuild comes 1.5 s
            // later whether Build succeeds or throws.
            _dirty = false;
            _nextRefresh = Time.unscaledTime + 1.5f;
            try
            {
                var all = Ordered();
                // An _index equal to the count is how the panel closes after its last list.
                if (all.Count == 0 || _index >= all.Count)
                {
                    _index = -1;         // past the last list, or world unloaded
                    return;
                }
                Build(all, _index);
            }
            catch (Exception e)
            {
                ArtisanTrackerPlugin.Warn("Panel fallo: " + e.Message);
                _index = -1;
            }
        }

        /// <summary>"Forge lv4", or just "Forge" for an item with no level requirement.</summary>
        private static string GroupLabel(Group g)
        {
            return g.Level > 0 ? g.Name + " " + Lang.T("panel.lvl") + g.Level : g.Name;
        }

        private static void Build(List<GameStats.CraftAch> all, int index)
        {
            var ach = all[index];
            // Totals of the stat this achievement counts, used with Met for every requirement
            // below.
            var crafted = GameStats.TotalsFor(ach);
            var map = Commands.RecipeMap();
            bool food = ach.Kind == "food";

            var groups = new Dictionary<string, Group>();
            int done = 0;
            foreach (var r in ach.Reqs)
            {
                string station;
                int level = 0;
                if (food)
                {
                    station = Lang.T("panel.food");
                }
                else
                {
                    Recipe recipe;
                    // A stat with no entry in the recipe map goes to the no-recipe group; a recipe
                    // without a crafting station counts as made by hand.
                    if (!map.TryGetValue(r.Stat, out recipe))
                    {
                        station = Lang.T("panel.norecipe");
                    }
                    else if (recipe.m_craftingStation == null)
                    {
                        station = Lang.T("panel.nostation");
                    }
                    else
                    {
                        station = GameStats.Loc(recipe.m_craftingStation.m_name);
                        // Only station recipes get a level; every other group stays at level 0,
                        // which GroupLabel prints without a level.
                        level = recipe.m_minStationLevel;
                    }
                }
                // A level-3 Forge item and a level-4 Forge item are different missing items,
                // so they must be counted and listed separately.
                string key = station + "|" + level;
                Group grp;
                if (!groups.TryGetValue(key, out grp))
                {
                    grp = new Group { Name = station, Level = level };
                    groups[key] = grp;
                }
                grp.Total++;
                if (GameStats.Met(crafted, r))
                {
                    grp.Done++;
                    done++;
                }
                else
                {
                    grp.Missing.Add(GameStats.Loc(r.Stat));
                }
            }
            // Example: 15 requirements with 12 met gives 3 missing, and the title reads 12/15
            // followed by the missing text for 3.
            int missing = ach.Reqs.Count - done;

            _title = "<b>" + ach.Display + "</b>    " + done + "/" + ach.Reqs.Count + "    ·    "
                   + (missing > 0 ? Lang.F("panel.missing", missing) : "<color=#7CFC7C>" + Lang.T("panel.completed") + "</color>")
                   + (ach.Unlocked ? "    " + Lang.T("panel.unlocked") : "");

            var tb = new StringBuilder(Lang.T("panel.lists") + "   ");
            for (int i = 0; i < all.Count; i++)
            {
                if (i == index)
                {
                    // The current list is shown bracketed, bold and gold among all lists in their
                    // display order.
                    tb.Append("<color=#FFD24D><b>[").Append(all[i].Display).Append("]</b></color>");
                }
                else
                {
                    tb.Append(all[i].Display);
                }
                tb.Append("     ");
            }
            _tabs = tb.ToString();

            // Groups with the most items missing come first, so complete groups end up at the
            // bottom; name and then level break ties, keeping Forge lv3 before Forge lv4.
            var ordered = groups.Values.OrderByDescending(x => x.MissingCount).ThenBy(x => x.Name).ThenBy(x => x.Level).ToList();
            var lines = new List<string>();
            lines.Add("<b>" + Lang.T("panel.summary") + "</b>");
            foreach (var g in ordered)
            {
                if (g.MissingCount == 0)
                {
                    lines.Add("<color=#7CFC7C>" + GroupLabel(g) + ": " + Lang.T("panel.complete") + "</color>");
                }
                else
                {
                    // The missing count is colored before being passed as {0}, so the color tag
                    // sits inside the translated sentence.
                    lines.Add(GroupLabel(g) + ": " + Lang.F("panel.missing_of", "<color=#FFB84D>" + g.MissingCount + "</color>", g.Total));
                }
            }
            lines.Add("");
            if (missing == 0)
            {
                lines.Add(Lang.T("panel.nothing_missing"));
            }
            else
            {
                lines.Add("<b>" + Lang.F("panel.to_craft", missing) + "</b>");
                foreach (var g in ordered)
                {
                    if (g.MissingCount == 0)
                    {
                        continue;
                    }
                    lines.Add("");
                    lines.Add("<color=#9FD4FF>" + GroupLabel(g) + " (" + g.MissingCount + ")</color>");
                    foreach (var m in g.Missing.OrderBy(x => x))
                    {
                        lines.Add("  " + m);
                    }
                }
            }
            _lines = lines;
        }

        private static void EnsureStyles()
        {
            // GUI.skin is only usable inside OnGUI, so styles are built lazily from Draw; a
            // destroyed texture compares equal to null in Unity and triggers a rebuild.
            if (_label != null && _box != null && _bg != null)
            {
                return;
            }
            _bg = new Texture2D(1, 1);
            _bg.SetPixel(0, 0, new Color(0.05f, 0.05f, 0.07f, 0.90f));
            _bg.Apply();
            _bg.hideFlags = HideFlags.HideAndDontSave;
            _box = new GUIStyle(GUI.skin.box) { normal = { background = _bg } };
            _label = new GUIStyle(GUI.skin.label)
            {
                richText = true,
                wordWrap = false,
                normal = { textColor = Color.white }
            };
        }

        /// <summary>Call from OnGUI on every frame (all calls allowed, Repaint only really draws).</summary>
        public static void Draw()
        {
            if (_index < 0 || _lines == null)
            {
                return;
            }
            // OnGUI also runs for layout and input events; these labels take no input, so only
            // Repaint draws them.
            if (Event.current == null || Event.current.type != EventType.Repaint)
            {
                return;
            }
            EnsureStyles();
            // Scale everything by screen height, relative to 1080p.
            float scale = Mathf.Max(0.75f, Screen.height / 1080f);

            // Example: at 1440 px high the scale is 1.333 and a font size of 15 becomes 20; at 720
            // px the scale is raised to 0.75 and 15 becomes 11. The size never goes below 10.
            int fs = Mathf.Max(10, Mathf.RoundToInt(ArtisanTrackerPlugin.PanelFontSize.Value * scale));
            _label.fontSize = fs;
            float line = fs * 1.5f;
            float pad = 14f * scale;

            // Capped at 1250 by 900 scaled, leaving at least 20 px at each side and 30 px at top
            // and bottom on small screens.
            float w = Mathf.Min(Screen.width - 40f, 1250f * scale);
            float h = Mathf.Min(Screen.height - 60f, 900f * scale);
            float x = (Screen.width - w) / 2f;
            float y = (Screen.height - h) / 2f;

            float cw = w - 2 * pad;

            GUI.Box(new Rect(x, y, w, h), GUIContent.none, _box);

            float cx = x + pad;
            float cy = y + pad;
            GUI.Label(new Rect(cx, cy, cw, line), _title, _label);
            cy += line;
            GUI.Label(new Rect(cx, cy, cw, line), _tabs, _label);
            cy += line * 1.4f;
            float top = cy;
            float bottomLimit = y + h - pad - line;

            int rows = Mathf.Max(1, Mathf.FloorToInt((bottomLimit - top) / line));
            // 380px (at 1080p) per column.
            int cols = Mathf.Max(1, Mathf.FloorToInt(cw / (380f * scale)));
            float colW = cw / cols;
            int perPage = rows * cols;
            // Ceiling division: 130 lines at 105 per page gives 2 pages; an empty list still
            // counts as one page.
            _pages = Mathf.Max(1, (_lines.Count + perPage - 1) / perPage);
            int page = Mathf.Clamp(_pageNo, 0, _pages - 1);
            int start = page * perPage;

            for (int i = 0; i < perPage && start + i < _lines.Count; i++)
            {
                // Lines fill a column top to bottom before moving to the next column.
                int col = i / rows;
                int row = i % rows;
                GUI.Label(new Rect(cx + col * colW, top + row * line, colW, line), _lines[start + i], _label);
            }

            // SummaryKey's KeyCode is formatted by its name, such as F8.
            string footer = Lang.F("panel.footer",
                ArtisanTrackerPlugin.SummaryKey.Value, page + 1, _pages);
            GUI.Label(new Rect(cx, y + h - pad - line, cw, line), footer, _label);
        }
    }
}
