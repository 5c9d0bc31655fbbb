// Replacement of the Jotunn modding library (Jotunn.Configs): what the plugin fills in to describe its content.
// Items and pieces are named by prefab name; the managers resolve the names when the game has loaded.
using UnityEngine;

namespace Jotunn.Configs
{
    public class RequirementConfig
    {
        public string Item { get; set; } = "";
        public int Amount { get; set; } = 1;
        public int AmountPerLevel { get; set; }
        public bool Recover { get; set; } = true;

        public RequirementConfig()
        {
        }

        public RequirementConfig(string item, int amount, int amountPerLevel = 0, bool recover = true)
        {
            Item = item;
            Amount = amount;
            AmountPerLevel = amountPerLevel;
            Recover = recover;
        }
    }

    public class RecipeConfig
    {
        public string Name { get; set; }
        public string Item { get; set; }
        public int Amount { get; set; } = 1;
        public bool Enabled { get; set; } = true;
        public string CraftingStation { get; set; }
        public string RepairStation { get; set; }
        public int MinStationLevel { get; set; } = 1;
        public RequirementConfig[] Requirements { get; set; } = new RequirementConfig[0];
    }

    public class ItemConfig
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; } = true;
        public int Amount { get; set; } = 1;
        public string CraftingStation { get; set; }
        public string RepairStation { get; set; }
        public int MinStationLevel { get; set; } = 1;
        public RequirementConfig[] Requirements { get; set; } = new RequirementConfig[0];
        public Sprite[] Icons { get; set; }
        // The texture of the icons' variants: only rendering uses it.
        public Texture2D StyleTex { get; set; }

        // The recipe of the item, or null for an item that has no requirements (it is not crafted).
        internal RecipeConfig GetRecipeConfig(string itemName)
        {
            if (Requirements == null || Requirements.Length == 0)
            {
                return null;
            }
            return new RecipeConfig
            {
                Name = "Recipe_" + itemName,
                Item = itemName,
                Amount = Amount,
                Enabled = Enabled,
                CraftingStation = CraftingStation,
                RepairStation = RepairStation,
                MinStationLevel = MinStationLevel,
                Requirements = Requirements
            };
        }
    }

    public class PieceConfig
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; } = true;
        public string PieceTable { get; set; }
        public string Category { get; set; }
        public Sprite Icon { get; set; }
        public RequirementConfig[] Requirements { get; set; } = new RequirementConfig[0];
    }

    public class FermenterConversionConfig
    {
        public string FromItem { get; set; }
        public string ToItem { get; set; }
        public int ProducedItems { get; set; } = 4;
    }

    // Where and how often the vegetation grows; the plugin takes the defaults.
    public class VegetationConfig
    {
    }
}
