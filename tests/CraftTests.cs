/*
 * Checks what crafting and eating do: the marks added to the recipe list in the crafting menu, the
 * refresh of an open progress panel, and the HUD notices. These depend on the MarkPendingInMenu,
 * PendingMarker, ShowPopup and Language settings.
 */
using UnityEngine;
using Xunit;
using static ArtisanTracker.Tests.Host;

namespace ArtisanTracker.Tests
{
    public class CraftTests
    {
        /// <summary>
        /// Shows the inventory GUI and then joins the recipe names one per line, so an assertion
        /// sees each entry exactly as it reads once Show has run.
        /// </summary>
        private static string Menu()
        {
            InventoryGui.instance.Show();
            return string.Join("\n", InventoryGui.instance.m_recipeList);
        }

        [Fact]
        public void MenuMarksTheFollowedListPendingThenCrafted()
        {
            Start("world.txt", "MarkPendingInMenu = true");
            // Only recipes in the followed artisan list get a mark. Torch belongs only to Light
            // bringer, so it is left bare. The five [✓] marks match 5/9.
            Assert.Equal("Leather helmet [✓]\nLeather tunic [✓]\nLeather trousers [ ]\nBronze helmet [✓]\nBronze plate [ ]\n"
                + "Bronze greaves [ ]\nBronze sword [✓]\nClub [✓]\nTorch", Menu());
            Player.m_localPlayer.Craft("$item_legs_leather");
            Assert.Contains("Leather trousers [✓]\n", Menu());
        }

        [Fact]
        public void MenuIsLeftAsTheGameWroteItWhenOffOrTheMarkerIsEmpty()
        {
            Start();
            Assert.Contains("Leather helmet\nLeather tunic\nLeather trousers\n", Menu());
            // An empty PendingMarker drops the mark on pending items, but crafted items still get
            // [✓].
            Start("world.txt", "MarkPendingInMenu = true", "PendingMarker = ");
            Assert.Contains("Leather tunic [✓]\nLeather trousers\n", Menu());
        }

        [Fact]
        public void CraftRefreshesTheOpenPanelAndNamesEachAchievementItCountsFor()
        {
            Start("world.txt", "ShowPopup = true");
            Frame(KeyCode.F8);
            Player.m_localPlayer.Craft("$item_armor_bronze");
            // The panel opened with F8 now shows 6/9, up from 5/9, with no further key press.
            Assert.StartsWith("Artisan    6/9", Frame());
            Player.m_localPlayer.Craft("$item_cookedmeat");
            // The stone belongs to no list, so it gives no notice. Cooked meat counts only toward
            // Artisan, because Gourmet counts food eaten, not crafted.
            Player.m_localPlayer.Craft("$item_stone");
            Assert.Equal("[HUD TopLeft] Bronze plate counts for Artisan: 6/9\n[HUD TopLeft] Bronze plate counts for Bronze smith: 2/3\n"
                + "[HUD TopLeft] Cooked meat counts for Artisan: 7/9\n", Output());
        }

        [Fact]
        public void MealNamesTheFoodAchievementAndNoNoticeWithShowPopupOff()
        {
            Start("world.txt", "ShowPopup = true", "Language = Spanish");
            Player.m_localPlayer.EatFood("$item_cookedmeat");
            // Eating moves Gourmet from 1/4 to 2/4. The item name stays as the game gives it,
            // while the sentence around it follows the Spanish setting.
            Assert.Equal("[HUD TopLeft] Cooked meat cuenta para Gourmet: 2/4\n", Output());

            // ShowPopup is off by default, so a craft and a meal that count still print nothing.
            Start();
            Player.m_localPlayer.Craft("$item_armor_bronze");
            Player.m_localPlayer.EatFood("$item_bread");
            Assert.Equal("", Output());
        }
    }
}
