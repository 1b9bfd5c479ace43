/*
 * Checks the progress panel opened by the summary key: the settings written at start, cycling
 * through the lists, paging, closing, refresh timing, choice of list and language. Each test calls
 * Start, then compares the text drawn by Frame, which takes an optional key press, or the log from
 * Output.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static ArtisanTracker.Tests.Host;

namespace ArtisanTracker.Tests
{
    public class PanelTests
    {
        /// <summary>
        /// Name, then crafted out of total, then the missing count: 9 − 5 = 4.
        /// </summary>
        private const string ArtisanTitle = "Artisan    5/9    ·    4 missing";

        [Fact]
        public void StartWritesTheNineSettingsAndTakesTheValuesSetInTheFile()
        {
            Start();
            string file = File.ReadAllText(ConfigPath);
            // Only setting lines start with a word followed by " = ", so the ## description lines
            // and the # default lines are not counted.
            Assert.Equal(9, Regex.Matches(file, @"(?m)^\w+ = ").Count);
            Assert.Contains("## Key that opens the progress panel.", file);

            Start("world.txt", "SummaryKey = F9");
            // With SummaryKey set to F9, the F8 key no longer opens anything.
            Assert.Equal("", Frame(KeyCode.F8));
            Assert.StartsWith(ArtisanTitle, Frame(KeyCode.F9));
        }

        [Fact]
        public void SummaryKeyOpensTheFollowedListThenEachListThenCloses()
        {
            Start();
            string artisan = Frame(KeyCode.F8);
            // The followed list is bracketed. In this world the lists appear in order of size: 9,
            // 4, 3 and 1 items.
            Assert.StartsWith(ArtisanTitle + "\nLists:   [Artisan]     Gourmet     Bronze smith     Light bringer", artisan);
            Assert.Contains("\nSummary by station\nForge lv2: 2 missing of 2\nCooked / no station recipe: 1 missing of 1\n", artisan);
            Assert.Contains("\nBy hand (no station): complete\n", artisan);
            Assert.Contains("\nStill to craft (4)\nForge lv2 (2)\n  Bronze greaves\n  Bronze plate\nCooked / no station recipe (1)\n  Cooked meat\n", artisan);
            // The second press moves to Gourmet, a food list, so it shows meals eaten. The press
            // after the next one reaches the last list, and one more press closes the panel.
            Assert.Contains("\nFood eaten (3)\n  Bread\n  Carrot soup\n  Cooked meat\n", Frame(KeyCode.F8));
            Frame(KeyCode.F8);
            Assert.StartsWith("Light bringer    1/1    ·    COMPLETED!    (achievement unlocked)", Frame(KeyCode.F8));
            Assert.Equal("", Frame(KeyCode.F8));
        }

        [Fact]
        public void PagesTurnAndEscCloses()
        {
            // A large font pushes the content onto two pages. Next-page keys stop at 2/2, and both
            // LeftArrow and Home return to page 1.
            Start("world.txt", "PanelFontSize = 60");
            Assert.EndsWith("page 1/2", Frame(KeyCode.F8));
            Assert.EndsWith("page 2/2", Frame(KeyCode.RightArrow));
            Assert.EndsWith("page 2/2", Frame(KeyCode.PageDown));
            Assert.EndsWith("page 1/2", Frame(KeyCode.LeftArrow));
            Frame(KeyCode.PageDown);
            Assert.EndsWith("page 1/2", Frame(KeyCode.Home));
            Assert.Equal("", Frame(KeyCode.Escape));
        }

        [Fact]
        public void KeysAreIgnoredWhileTheConsoleIsOpen()
        {
            Start();
            // While the console is open, neither F8 nor Escape reaches the panel, so the panel
            // opened before stays on screen.
            Console.instance.Toggle();
            Assert.Equal("", Frame(KeyCode.F8));
            Console.instance.Toggle();
            Frame(KeyCode.F8);
            Console.instance.Toggle();
            Assert.StartsWith(ArtisanTitle, Frame(KeyCode.Escape));
        }

        [Fact]
        public void LeavingTheWorldClosesThePanel()
        {
            Start();
            Frame(KeyCode.F8);
            Player.m_localPlayer = null;
            Assert.Equal("", Frame());
            Player.m_localPlayer = new Player();
            // A new player does not reopen a panel that was closed when the world was left.
            Assert.Equal("", Frame());
        }

        [Fact]
        public void OpenPanelShowsProgressWithin1_5SecondsAndAtOnceAfterAMeal()
        {
            Start();
            Assert.StartsWith(ArtisanTitle, Frame(KeyCode.F8));
            Game.Load(World(File.ReadAllText("world.txt"), "crafted main $item_legs_bronze:1"));
            Time.unscaledTime += 1f;
            // Half the world is reloaded with Bronze greaves crafted. After 1 second the panel
            // still shows 5/9, and 6/9 appears once 1.5 seconds have passed in total.
            Assert.StartsWith(ArtisanTitle, Frame());
            Time.unscaledTime += 0.5f;
            Assert.StartsWith("Artisan    6/9", Frame());

            Frame(KeyCode.F8);
            Player.m_localPlayer.EatFood("$item_bread");
            // The panel is on Gourmet after the second F8, and a meal redraws it at once without
            // any time passing.
            Assert.StartsWith("Gourmet    2/4", Frame());
        }

        [Fact]
        public void WithNoAchievementsTheKeyShowsNoGameData()
        {
            // The world has a recipe but no achievement, so F8 opens no panel and puts a notice at
            // the center of the HUD instead.
            Start(World("text $item_club Club", "recipe $item_club OneHandedWeapon - 0"));
            Assert.Equal("", Frame(KeyCode.F8));
            Assert.Contains("[HUD Center] Artisan Tracker: no game data yet.", Output());
        }

        [Fact]
        public void FollowedListIsPickedByKeywordElseTheLargest()
        {
            // The setting holds keywords separated by |. "nothing" matches no list, and GOURMET
            // matches gourmet regardless of case.
            Start("world.txt", "TrackedAchievement = nothing|GOURMET");
            Assert.StartsWith("Gourmet    1/4", Frame(KeyCode.F8));

            Start("world.txt", "TrackedAchievement = nothing", "VerboseLogging = true");
            Assert.StartsWith(ArtisanTitle, Frame(KeyCode.F8));
            // If no keyword matches, the largest list is used, and with VerboseLogging on this is
            // logged.
            Assert.Contains("No achievement matches 'nothing'. Using the largest one: artisan (9 items).", Output());
        }

        [Fact]
        public void TextsFollowTheLanguageSettingAndOnAutoTheGamesPreference()
        {
            Start();
            // The game's language preference is set after Start and still takes effect on F8,
            // while Language stays on its default.
            PlayerPrefs.SetString("language", "Spanish");
            Assert.StartsWith("Artisan    5/9    ·    faltan 4", Frame(KeyCode.F8));

            Start("world.txt", "Language = English");
            PlayerPrefs.SetString("language", "Spanish");
            // An explicit Language setting wins over the game's preference.
            Assert.StartsWith(ArtisanTitle, Frame(KeyCode.F8));

            Start("world.txt", "Language = Spanish");
            Assert.Contains("\nResumen por mesa\n", Frame(KeyCode.F8));
        }
    }
}
