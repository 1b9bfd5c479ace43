/*
 * Picks the language of the mod's own strings and looks them up. T chooses the Spanish or English
 * table from the Language setting, or from the game's saved language preference when the setting
 * is Auto, and caches that choice for two seconds. F formats the looked-up text with
 * string.Format, and a key absent from the chosen table comes back unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ArtisanTracker
{
    /// <summary>
    /// Language of the mod's own texts (panel, console messages, log).
    ///
    /// Only these texts are translated. Item names, recipe names, achievement names and the game's UI
    /// all come from the game's own localization (Localization.Localize), so they follow the game as-is.
    /// </summary>
    internal static class Lang
    {
        /// <summary>
        /// Cached answer of IsSpanish; _nextCheck starts at 0, so the first call always reads the
        /// setting.
        /// </summary>
        private static bool _spanish;
        private static float _nextCheck;

        /// <summary>Re-read the choice at most every couple of seconds; the game exposes no change event.</summary>
        private static bool IsSpanish()
        {
            // Unscaled time keeps the cache expiring while the game is paused or slowed.
            if (Time.unscaledTime < _nextCheck)
            {
                return _spanish;
            }
            // Example: a call at 10.0 s reads the setting and caches it until 12.0 s, so a changed
            // setting shows up within two seconds.
            _nextCheck = Time.unscaledTime + 2f;
            // Before the plugin's Awake has bound the entry, the choice is treated as Auto.
            string cfg = ArtisanTrackerPlugin.Language != null ? ArtisanTrackerPlugin.Language.Value : "Auto";
            if (cfg == "Spanish")
            {
                _spanish = true;
            }
            else if (cfg == "English")
            {
                _spanish = false;
            }
            else
            {
                // Auto reads the PlayerPrefs value 'language', or 'English' if it is unset; any
                // value starting with 'Spanish', in any case, selects Spanish and everything else
                // English.
                _spanish = PlayerPrefs.GetString("language", "English")
                    .StartsWith("Spanish", StringComparison.OrdinalIgnoreCase);
            }
            return _spanish;
        }

        /// <summary>
        /// Each call goes through IsSpanish, so a language switch affects texts built from then on;
        /// strings already built, such as the panel's cached lines, change only when they are
        /// rebuilt.
        /// </summary>
        public static string T(string key)
        {
            // There is no fallback between tables: a key missing from the chosen table returns the
            // key itself, even if the other table has it.
            Dictionary<string, string> table = IsSpanish() ? Es : En;
            string text;
            return table.TryGetValue(key, out text) ? text : key;
        }

        /// <summary>Formatted text. {0}, {1}... are string.Format placeholders.</summary>
        public static string F(string key, params object[] args)
        {
            // string.Format throws FormatException if the text refers to a placeholder beyond the
            // supplied args, so callers pass as many args as the key's texts use.
            return string.Format(T(key), args);
        }

        /// <summary>
        /// A key missing from the table is shown as the key itself.
        /// </summary>
        private static readonly Dictionary<string, string> En = new Dictionary<string, string>
        {
            // On-screen panel
            { "panel.nodata",        "Artisan Tracker: no game data yet." },
            { "panel.summary",       "Summary by station" },
            { "panel.complete",      "complete" },
            { "panel.missing_of",    "{0} missing of {1}" },
            { "panel.nothing_missing", "Nothing missing in this list." },
            { "panel.to_craft",      "Still to craft ({0})" },
            { "panel.completed",     "COMPLETED!" },
            { "panel.missing",       "{0} missing" },
            { "panel.unlocked",      "(achievement unlocked)" },
            { "panel.lists",         "Lists:" },
            { "panel.footer",        "{0}: next list   ·   Left/Right or PgUp/PgDn: page   ·   Esc: close        page {1}/{2}" },
            { "panel.lvl",           "lv" },                       // station level, short form
            { "panel.norecipe",      "Cooked / no station recipe" },
            { "panel.nostation",     "By hand (no station)" },
            { "panel.food",          "Food eaten" },

            // Console commands
            { "cmd.enter_world",     "[Artisan] Enter a world first." },
            { "cmd.usage",           "[Artisan] Usage: artisan status | pending [type] | done [type] | debug" },
            { "cmd.no_ach",          "[Artisan] No crafting achievements found (is a world loaded?)." },
            { "cmd.status_head",     "[Artisan] Progress according to the game itself (> = list you follow):" },
            { "cmd.unlocked",        "UNLOCKED" },
            { "cmd.status_hint",     "   To follow another list, change TrackedAchievement in the config (ids above)." },
            { "cmd.pending",         "Still to craft" },
            { "cmd.crafted",         "Crafted" },
            { "cmd.type_contains",   " (type contains '{0}')" },
            { "cmd.more",            "   ... use a type filter to see the rest (e.g. artisan pending Chest)" },

            // Notices
            { "popup.counts",        "{0} counts for {1}: {2}/{3}" },
        };

        /// <summary>
        /// Holds the same keys as En with the same placeholder numbers, so F needs the same
        /// arguments in either language.
        /// </summary>
        private static readonly Dictionary<string, string> Es = new Dictionary<string, string>
        {
            { "panel.nodata",        "Artisan Tracker: sin datos del juego aun." },
            { "panel.summary",       "Resumen por mesa" },
            { "panel.complete",      "completo" },
            { "panel.missing_of",    "faltan {0} de {1}" },
            { "panel.nothing_missing", "No falta nada en esta lista." },
            { "panel.to_craft",      "Faltan por craftear ({0})" },
            { "panel.completed",     "¡COMPLETADO!" },
            { "panel.missing",       "faltan {0}" },
            { "panel.unlocked",      "(logro desbloqueado)" },
            { "panel.lists",         "Listas:" },
            { "panel.footer",        "{0}: siguiente lista   ·   ←/→ o RePág/AvPág: página   ·   Esc: cerrar        página {1}/{2}" },
            { "panel.lvl",           "nv" },
            { "panel.norecipe",      "Cocinado / sin receta de mesa" },
            { "panel.nostation",     "A mano (sin mesa)" },
            { "panel.food",          "Comidas comidas" },

            { "cmd.enter_world",     "[Artisan] Entra a un mundo primero." },
            { "cmd.usage",           "[Artisan] Uso: artisan status | pending [tipo] | done [tipo] | debug" },
            { "cmd.no_ach",          "[Artisan] No encuentro logros de crafteo en el juego (¿mundo cargado?)." },
            { "cmd.status_head",     "[Artisan] Progreso segun el propio juego (> = lista que sigues):" },
            { "cmd.unlocked",        "DESBLOQUEADO" },
            { "cmd.status_hint",     "   Para seguir otra lista, cambia TrackedAchievement en la config (ids de arriba)." },
            { "cmd.pending",         "Pendientes" },
            { "cmd.crafted",         "Crafteados" },
            { "cmd.type_contains",   " (tipo contiene '{0}')" },
            { "cmd.more",            "   ... usa un filtro de tipo para ver el resto (ej: artisan pending Chest)" },

            { "popup.counts",        "{0} cuenta para {1}: {2}/{3}" },
        };
    }
}
