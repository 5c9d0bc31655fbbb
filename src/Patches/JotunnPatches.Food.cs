/*
 * Adds food and farming content through Jotunn and retunes two existing meads. EditResist changes
 * two mead prefabs in place, skipping any whose prefab or ItemDrop lookup comes back null.
 * AddMushrooms builds a plantable mushroom sapling whose grown stage is a cloned pickable, four
 * recipes that turn common mushrooms into coloured ones, a mushroom soup and a grass replant
 * piece. AddFishItems builds three fish foods. Both adding methods log any exception with ZLog
 * and, in finally, unsubscribe from the PrefabManager event they handle, so a later raise of that
 * event does not run them again, even after a failure.
 */
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using System;
using UnityEngine;
using renrozo.Vegvisirs;

namespace renrozo.Patches
{
    partial class JotunnPatches
    {

        /// <summary>
        /// Sets the consume status effect duration of the poison and frost resist meads to 360,
        /// writing straight onto each prefab's existing shared item data, so every instance built
        /// from those prefabs gets the new value.
        /// </summary>
        private static void EditResist()
        {
            GameObject p = PrefabManager.Instance.GetPrefab("MeadPoisonResist");
            if (p != null)
            {
                ItemDrop _itemDrop = p.GetComponent<ItemDrop>();
                if (_itemDrop != null)
                {
                    _itemDrop.m_itemData.m_shared.m_consumeStatusEffect.m_ttl = 360;
                }
            }
            // The same prefab variable is reused for the second mead, and the same null checks
            // apply independently, so a missing first mead does not stop the second from being
            // changed.
            p = PrefabManager.Instance.GetPrefab("MeadFrostResist");
            if (p != null)
            {
                ItemDrop _itemDrop = p.GetComponent<ItemDrop>();
                if (_itemDrop != null)
                {
                    _itemDrop.m_itemData.m_shared.m_consumeStatusEffect.m_ttl = 360;
                }
            }
        }

        /// <summary>
        /// Runs as a handler for OnVanillaPrefabsAvailable, because it clones and reads base game
        /// prefabs by name. Everything sits in one try block, so the first exception skips every
        /// registration after it.
        /// </summary>
        private static void AddMushrooms()
        {
            try
            {
                string prefabName = "sapling_mushroom_r";
                var pieceConfig = new PieceConfig();
                pieceConfig.PieceTable = "_CultivatorPieceTable";
                pieceConfig.Name = "Mushroom";
                pieceConfig.Description = "grow mushrooms with this quick trick!";
                // If the Mushroom prefab or its ItemDrop is missing, this chain throws, and the
                // catch below logs it before the sapling, recipes, soup or grass piece are
                // registered.
                pieceConfig.Icon = PrefabManager.Instance.GetPrefab("Mushroom").GetComponent<ItemDrop>().m_itemData.GetIcon();
                pieceConfig.Requirements = new RequirementConfig[]
                {
                new RequirementConfig{Item = "Mushroom", Amount = 1},
                new RequirementConfig{Item = "BoneFragments", Amount = 2},
                new RequirementConfig{Item = "GreydwarfEye", Amount = 2},
                };
                // The piece is a clone of the carrot sapling, so it inherits its Plant component,
                // which is then pointed at the cloned pickable below.
                var mushroomPiece = new CustomPiece(prefabName, "sapling_carrot", pieceConfig);

                // Clones the wild mushroom pickable under a new name so the edits below change
                // only the cultivated copy and leave the original pickable as it was.
                var cultivatedMushroom = PrefabManager.Instance.CreateClonedPrefab("CultivatedMushroomR", "Pickable_Mushroom");
                if (cultivatedMushroom != null)
                {
                    Pickable _pickable = cultivatedMushroom.GetComponent<Pickable>();

                    if (_pickable != null)
                    {
                        // Each pick yields 4 mushrooms. With a respawn time of 0 and no hide
                        // object set, nothing on the clone is hidden when it is picked.
                        _pickable.m_amount = 4;
                        _pickable.m_respawnTimeMinutes = 0;
                        _pickable.m_hideWhenPicked = null;
                    }
                    // The clone is registered with the prefab manager before the plant refers to
                    // it, so the grown prefab resolves to a known prefab.
                    PrefabManager.Instance.AddPrefab(cultivatedMushroom);
                }
                Plant _plant = mushroomPiece.PiecePrefab.GetComponent<Plant>();
                if (_plant != null)
                {
                    _plant.m_name = "Mushroom";
                    // A grown mushroom is scaled at random between 2 and 3 times its prefab size.
                    _plant.m_minScale = 2;
                    _plant.m_maxScale = 3;
                    _plant.m_grownPrefabs = null;
                    // Replaces the carrot's grown prefabs with the single cultivated mushroom, so
                    // every sapling of this piece grows into that pickable.
                    _plant.m_grownPrefabs = new GameObject[]
                    {
                            cultivatedMushroom,
                    };
                }

                PieceManager.Instance.AddPiece(mushroomPiece);

                // A fresh RecipeConfig is created for each recipe, so changing its fields for the
                // next recipe does not touch the CustomRecipe already built from the previous one.
                var recipe = new RecipeConfig();
                recipe.Name = "renrozo_mushroomyellow";
                recipe.Item = "MushroomYellow";
                recipe.CraftingStation = "sagetable";
                // Recipe amount of items to produce
                recipe.Amount = 5;
                // At the sagetable, 5 Mushroom and 20 Dandelion give 5 MushroomYellow. The three
                // recipes below keep the same 5 in, 5 out pattern with different extra
                // ingredients.
                recipe.Requirements = new RequirementConfig[]
                    {
                                new RequirementConfig{Item = "Mushroom", Amount = 5},
                                new RequirementConfig{Item = "Dandelion", Amount = 20},
                    };
                var customRecipe = new CustomRecipe(recipe);
                ItemManager.Instance.AddRecipe(customRecipe);

                recipe = new RecipeConfig();
                recipe.Name = "renrozo_mushroomblack";
                recipe.Item = "MushroomBlack";
                recipe.CraftingStation = "sagetable";
                // Recipe amount of items to produce
                recipe.Amount = 5;
                recipe.Requirements = new RequirementConfig[]
                    {
                                new RequirementConfig{Item = "Mushroom", Amount = 5},
                                new RequirementConfig{Item = "Coal", Amount = 10},
                                new RequirementConfig{Item = "Resin", Amount = 10},
                    };
                customRecipe = new CustomRecipe(recipe);
                ItemManager.Instance.AddRecipe(customRecipe);


                recipe = new RecipeConfig();
                recipe.Name = "renrozo_mushroomblue";
                recipe.Item = "MushroomBlue";
                recipe.CraftingStation = "sagetable";
                // Recipe amount of items to produce
                recipe.Amount = 5;
                recipe.Requirements = new RequirementConfig[]
                    {
                                new RequirementConfig{Item = "Mushroom", Amount = 5},
                                new RequirementConfig{Item = "Thistle", Amount = 20},
                    };
                customRecipe = new CustomRecipe(recipe);
                ItemManager.Instance.AddRecipe(customRecipe);


                recipe = new RecipeConfig();
                recipe.Name = "renrozo_mushroomgreen";
                recipe.Item = "MushroomGreen";
                recipe.CraftingStation = "sagetable";
                // Recipe amount of items to produce
                recipe.Amount = 5;
                recipe.Requirements = new RequirementConfig[]
                    {
                                new RequirementConfig{Item = "Mushroom", Amount = 5},
                                new RequirementConfig{Item = "Guck", Amount = 5},
                    };
                customRecipe = new CustomRecipe(recipe);
                ItemManager.Instance.AddRecipe(customRecipe);


                // Cloned from SerpentStew, so every stat not set below, such as burn time and
                // regeneration, keeps the stew's value.
                string itemName = "MushroomSoup";
                var itemConfig = new ItemConfig();
                itemConfig.Description = "a hearty earthy smelling soup";
                // One craft at a level 1 cauldron uses 2 MushroomYellow, 2 Mushroom and 2 Honey
                // and yields 2 soups.
                itemConfig.Amount = 2;
                itemConfig.CraftingStation = "piece_cauldron";
                itemConfig.MinStationLevel = 1;
                itemConfig.Requirements = new RequirementConfig[]
                {
                                new RequirementConfig{Item = "MushroomYellow", Amount = 2},
                                new RequirementConfig{Item = "Mushroom", Amount = 2},
                                new RequirementConfig{Item = "Honey", Amount = 2},
                };
                var item = new CustomItem(itemName, "SerpentStew", itemConfig);
                // The display name and food values are set on the clone's shared data before
                // AddItem registers it.
                item.ItemDrop.m_itemData.m_shared.m_name = "Mushroom Soup";
                item.ItemDrop.m_itemData.m_shared.m_food = 38;
                item.ItemDrop.m_itemData.m_shared.m_foodStamina = 38;
                ItemManager.Instance.AddItem(item);

                // A grass replant piece on the hoe table, cloned from replant_v2. It is given no
                // requirements here.
                string pieceName = "replant_renrozo";

                var pieceConfig2 = new PieceConfig();
                pieceConfig2.PieceTable = "_HoePieceTable";
                pieceConfig2.Name = "Grass";
                pieceConfig2.Description = "grass come back!";

                var replantPiece = new CustomPiece(pieceName, "replant_v2", pieceConfig2);
                PieceManager.Instance.AddPiece(replantPiece);
            }
            catch (Exception e)
            {
                ZLog.LogError(e);
            }
            finally
            {
                PrefabManager.OnVanillaPrefabsAvailable -= AddMushrooms;
            }
        }

        /// <summary>
        /// Runs as a handler for OnPrefabsRegistered. Each food is cloned from an existing dish,
        /// and only the stats set here differ from that source.
        /// </summary>
        private static void AddFishItems()
        {


            try
            {
                string itemName = "FishSoup";

                var itemConfig2 = new ItemConfig();
                itemConfig2.Description = "smells strongly of fish with shiny bits";
                itemConfig2.Amount = 2;
                itemConfig2.CraftingStation = "piece_cauldron";
                itemConfig2.MinStationLevel = 1;
                // Requirements are matched by item name, so MushroomBlue refers to the coloured
                // mushroom that the sagetable recipe in AddMushrooms produces.
                itemConfig2.Requirements = new RequirementConfig[]
                {
                                new RequirementConfig{Item = "FishRaw", Amount = 4},
                                new RequirementConfig{Item = "MushroomBlue", Amount = 1},
                                new RequirementConfig{Item = "Thistle", Amount = 2},
                };
                var item2 = new CustomItem(itemName, "BlackSoup", itemConfig2);

                item2.ItemDrop.m_itemData.m_shared.m_name = "Fish Soup";
                item2.ItemDrop.m_itemData.m_shared.m_food = 30;
                item2.ItemDrop.m_itemData.m_shared.m_foodStamina = 60;
                // Raises the soup's burn time to 3000, alongside 30 health and 60 stamina, a
                // stamina-heavy profile.
                item2.ItemDrop.m_itemData.m_shared.m_foodBurnTime = 3000;

                string itemName3 = "FishSkewer";

                var itemConfig3 = new ItemConfig();
                itemConfig3.Description = "crispy, sweet, and salty!";
                itemConfig3.Amount = 2;
                itemConfig3.CraftingStation = "piece_cauldron";
                itemConfig3.MinStationLevel = 1;
                itemConfig3.Requirements = new RequirementConfig[]
                {
                                new RequirementConfig{Item = "FishRaw", Amount = 4},
                                new RequirementConfig{Item = "Mushroom", Amount = 2},
                                new RequirementConfig{Item = "Carrot", Amount = 2},
                };
                var item3 = new CustomItem(itemName3, "WolfMeatSkewer", itemConfig3);

                item3.ItemDrop.m_itemData.m_shared.m_name = "Fish Skewer";
                // The skewer leans the other way, with 58 health against 22 stamina, and keeps the
                // wolf skewer's other stats.
                item3.ItemDrop.m_itemData.m_shared.m_food = 58;
                item3.ItemDrop.m_itemData.m_shared.m_foodStamina = 22;

                string itemName4 = "FishFrozen";

                var itemConfig = new ItemConfig();
                itemConfig.Description = "fish thats been frozen so it stays fresh longer!";
                itemConfig.Amount = 2;
                itemConfig.CraftingStation = "piece_cauldron";
                itemConfig.MinStationLevel = 1;
                itemConfig.Requirements = new RequirementConfig[]
                {
                                new RequirementConfig{Item = "FishRaw", Amount = 4},
                                new RequirementConfig{Item = "FreezeGland", Amount = 2},
                };
                // The prefab is named FishFrozen but shows in game as Fish Freeze. The name set on
                // the shared data is the one players see.
                var item4 = new CustomItem(itemName4, "FishCooked", itemConfig);

                item4.ItemDrop.m_itemData.m_shared.m_name = "Fish Freeze";
                item4.ItemDrop.m_itemData.m_shared.m_food = 50;
                item4.ItemDrop.m_itemData.m_shared.m_foodStamina = 50;
                item4.ItemDrop.m_itemData.m_shared.m_foodRegen = 5;
                // The longest burn time of the three, 3600, plus a regeneration value of 5, paid
                // for with two FreezeGland per craft.
                item4.ItemDrop.m_itemData.m_shared.m_foodBurnTime = 3600;



                // All three items are registered only after all three are built, so an exception
                // while building any of them leaves none of them registered.
                ItemManager.Instance.AddItem(item2);
                ItemManager.Instance.AddItem(item3);
                ItemManager.Instance.AddItem(item4);
            }
            catch (Exception e)
            {
                // Logs a fixed message first so the exception text that follows is marked as
                // coming from this method.
                ZLog.LogError("error adding fishitems");
                ZLog.LogError(e);
            }
            finally
            {
                PrefabManager.OnPrefabsRegistered -= AddFishItems;
            }
        }
    }
}
