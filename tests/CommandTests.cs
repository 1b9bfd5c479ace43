/*
 * Checks the text that the artisan console command prints. Each test calls Start, sometimes with a
 * world built by World and with config lines, then compares what Run returns with the exact
 * expected output. The tests cover status, pending and done with an optional type filter, the
 * cut-off for long lists, debug, and the error replies.
 */
using System.Linq;
using Xunit;
using static ArtisanTracker.Tests.Host;

namespace ArtisanTracker.Tests
{
    public class CommandTests
    {
        [Fact]
        public void StatusListsEveryAchievementWithItsProgress()
        {
            Start();
            // The > marks the followed list, artisan. Its 5/9 agrees with pending in the next
            // test: 9 items, 4 still to craft, so 5 are done.
            Assert.Equal(
                "[Artisan] Progress according to the game itself (> = list you follow):\n"
                + " > artisan  Artisan  5/9\n"
                + "   smith  Bronze smith  1/3\n"
                + "   lights  Light bringer  1/1  UNLOCKED\n"
                + "   gourmet  Gourmet  1/4\n"
                + "   To follow another list, change TrackedAchievement in the config (ids above).\n",
                Run("artisan status"));
        }

        [Fact]
        public void PendingAndDoneListTheFollowedItemsFilteredByType()
        {
            Start();
            // The items come sorted by name. A filter keeps only the items whose type contains the
            // given text, and the count in brackets counts only the items that are kept.
            Assert.Equal("[Artisan] Still to craft (4):\n   Bronze greaves\n   Bronze plate\n   Cooked meat\n   Leather trousers\n",
                Run("artisan pending"));
            Assert.Equal("[Artisan] Still to craft (1) (type contains 'chest'):\n   Bronze plate\n",
                Run("artisan pending chest"));
            Assert.Equal("[Artisan] Crafted (2) (type contains 'Weapon'):\n   Bronze sword\n   Club\n",
                Run("artisan done Weapon"));
        }

        [Fact]
        public void ALongListIsCutWithTheTypeFilterHint()
        {
            // Range(10, 35) gives $item_10 to $item_44, each needed once. The world has no text
            // lines, so each item appears under its raw token.
            var reqs = Enumerable.Range(10, 35).Select(i => "$item_" + i + ":1");
            Start(World("achievement artisan $ach_artisan craft " + string.Join(" ", reqs)));
            var lines = Run("artisan pending").Split('\n');
            Assert.Equal("[Artisan] Still to craft (35):", lines[0]);
            // lines[0] is the header, so lines[1] to lines[30] hold the first 30 items, $item_10
            // to $item_39. The 31st line gives the filter hint in place of the other 5 items.
            Assert.Equal("   $item_39", lines[30]);
            Assert.Equal("   ... use a type filter to see the rest (e.g. artisan pending Chest)", lines[31]);
        }

        [Fact]
        public void DebugShowsWhatWasReadFromTheGame()
        {
            Start();
            string debug = Run("artisan debug");
            // Each row reads id | token | type | count | unlocked. Light bringer's 1/1 UNLOCKED in
            // status appears here as 1 | True.
            Assert.Contains("   lights | $ach_torch | craft | 1 | True\n   gourmet | $ach_gourmet | food | 4 | False\n   followed: artisan\n   recipe map: 9 recipes\n", debug);
            Assert.Contains("   crafted: $item_armor_leather, $item_club, $item_helmet_bronze, $item_helmet_leather, $item_sword_bronze, $item_torch\n   eaten: $item_honey\n", debug);
        }

        [Fact]
        public void ErrorsGiveUsageEnterWorldOrNoAchievements()
        {
            Start();
            Assert.Equal("[Artisan] Usage: artisan status | pending [type] | done [type] | debug\n", Run("artisan"));
            Assert.Equal("[Artisan] Usage: artisan status | pending [type] | done [type] | debug\n", Run("artisan list"));
            // With no local player the command refuses every subcommand until a world is entered.
            Player.m_localPlayer = null;
            Assert.Equal("[Artisan] Enter a world first.\n", Run("artisan status"));

            // The world has a text entry but no achievement. The Spanish setting turns the reply
            // into Spanish as well.
            Start(World("text $item_club Club"), "Language = Spanish");
            Assert.Equal("[Artisan] No encuentro logros de crafteo en el juego (¿mundo cargado?).\n", Run("artisan pending"));
        }
    }
}
