using System.Collections.Generic;

namespace ArtisanTracker
{
    /// <summary>
    /// The game's recipe list, as the panel and the console command read it.
    /// </summary>
    internal static class Commands
    {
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
}
