/*
 * Registers a fixed table of Jotunn recipes and one cloned item, then detaches itself from the
 * event that started it. Most recipes either turn a single trophy or a stack of valuables into
 * Coins, or spend Coins on a vanilla item. The rest are workbench and forge recipes for a kit, a
 * fire pit, fireworks, hats, tunics and dresses. Each block builds a RecipeConfig, wraps it in a
 * CustomRecipe and hands it to ItemManager, so block order matters mainly because an exception
 * stops every later block. Two gold items instead go through addvrpitem, with mushbundle passed by
 * reference.
 */
using System;
using UnityEngine;
using Jotunn.Managers;
using Jotunn.Configs;
using Jotunn.Entities;



namespace renrozo.Patches
{
    internal partial class JotunnPatches
    {
            /// <summary>
            /// Runs as a PrefabManager.OnVanillaPrefabsAvailable handler, so it takes no arguments
            /// and returns nothing. It has to run after vanilla prefabs exist because the Talisman
            /// block clones the vanilla QueenDrop prefab on the spot. The finally block removes the
            /// handler, so one subscription registers this table at most once even if the event is
            /// raised again.
            /// </summary>
            private static void AddMerchantItems()
            {
                // A single try covers every block. A throw from any constructor or AddRecipe call
                // skips all remaining blocks. Recipes and items added before the throw stay
                // registered, because nothing in the catch removes them.
                try
                {
                    // Every recipe block reuses this variable. Each assignment replaces the
                    // reference only after the previous CustomRecipe has been handed to
                    // ItemManager, so no state carries from one block to the next.
                    CustomRecipe NewRecipe;
                    // Only the Talisman block assigns this. The two gold items are passed to
                    // addvrpitem and never touch it.
                    CustomItem NewItem;

                    {
                        // The inner braces give each block its own recipeConfig, so every block
                        // can declare a variable with the same name. No CraftingStation is set
                        // here or in any merchant row, unlike the later rows that name
                        // piece_workbench or forge. This row pays 2 Coins for one TrophyBoar. Keep
                        // Names distinct when adding rows, as every existing block does.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant1", Item = "Coins", Amount = 2 };
                        // Requirements is filled in after the object initializer but before the
                        // CustomRecipe constructor, which reads the config when it builds the
                        // recipe. Assigning it after the constructor would leave the recipe
                        // without its cost.
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyBoar", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        // ItemManager keeps the CustomRecipe, not recipeConfig. Editing the config
                        // after this call does not change what gets registered.
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Boar
                    {
                        // Every trophy row has the same shape: one trophy with Amount 1 goes in,
                        // and a fixed Coins Amount comes out. Only the trophy name, the payout and
                        // the recipe Name change between rows. TrophyNeck pays the same 2 Coins as
                        // TrophyBoar.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant2", Item = "Coins", Amount = 2 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyNeck", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Neck
                    {
                        // The numeric suffixes do not follow block order: merchant0 comes after
                        // merchant1 and merchant2. A row's position or payout cannot be read from
                        // its Name. TrophyDeer pays 5 Coins, two and a half times a boar trophy.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant0", Item = "Coins", Amount = 5 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyDeer", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Deer
                    {
                        // TrophySkeleton pays 5 Coins, the same as TrophyDeer and TrophyGreydwarf.
                        // A player trading ten of these gets 50 Coins, enough for one Floam or one
                        // Guck further down.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant3", Item = "Coins", Amount = 5 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophySkeleton", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Skeleton
                    {
                        // TrophyGreydwarf pays 5 Coins. The two greydwarf variants after it pay
                        // double.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant4", Item = "Coins", Amount = 5 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyGreydwarf", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //GreyDwarf
                    {
                        // TrophyGreydwarfBrute pays 10 Coins, the same as TrophyGreydwarfShaman in
                        // the next block.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant5", Item = "Coins", Amount = 10 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyGreydwarfBrute", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Brute
                    {
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant6", Item = "Coins", Amount = 10 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyGreydwarfShaman", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Shaman
                    {
                        // TrophyForestTroll pays 15 Coins. The skeleton variant in the next block
                        // pays 25.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant7", Item = "Coins", Amount = 15 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyForestTroll", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Troll
                    {
                        // TrophySkeletonPoison pays 25 Coins, the top payout among the
                        // merchant-prefixed trophy rows.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant8", Item = "Coins", Amount = 25 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophySkeletonPoison", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Poison
                    {
                        // The merchants prefix starts a separate numbered run. merchants0 and
                        // merchant0 are different Names and do not collide. TrophyBlob pays 15
                        // Coins.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchants0", Item = "Coins", Amount = 15 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyBlob", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Blob
                    {
                        // TrophyDraugr pays 15 Coins. The elite variant in the next block pays 25,
                        // so one elite trophy is worth one and two thirds normal ones.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchants1", Item = "Coins", Amount = 15 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyDraugr", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Draugr
                    {
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchants2", Item = "Coins", Amount = 25 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyDraugrElite", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Draugr Elite
                    {
                        // TrophyLeech pays 25 Coins, the same as TrophyDraugrElite and
                        // TrophyWraith.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchants3", Item = "Coins", Amount = 25 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyLeech", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Leech
                    {
                        // TrophySurtling pays 15 Coins. The Wraith row that follows closes the
                        // merchants run at suffix 5.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchants4", Item = "Coins", Amount = 15 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophySurtling", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Surtling
                    {
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchants5", Item = "Coins", Amount = 25 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyWraith", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Wraith
                    {
                        // The merchantm prefix starts another run. TrophyHatchling pays 20 Coins,
                        // twice the TrophyWolf row that follows.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantm0", Item = "Coins", Amount = 20 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyHatchling", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Hatchling
                    {
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantm1", Item = "Coins", Amount = 10 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyWolf", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Wolf
                    {
                        // TrophySGolem pays 100 Coins, tied with TrophyGjall for the highest
                        // trophy payout. At one trophy per craft, the 10000 Coins asked in the
                        // BandGold config below take 100 of these.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantm2", Item = "Coins", Amount = 100 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophySGolem", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Stone Golem
                    {
                        // TrophyFenring pays 50 Coins, half a stone golem trophy. Two of them buy
                        // one FishingRod or Thunderstone further down.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantm3", Item = "Coins", Amount = 50 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyFenring", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Fenring
                    {
                        // TrophyCultist pays 30 Coins. TrophyUlv in the next block pays 20, which
                        // closes the merchantm run at suffix 5.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantm4", Item = "Coins", Amount = 30 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyCultist", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Cultist
                    {
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantm5", Item = "Coins", Amount = 20 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyUlv", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Ulv
                    {
                        // The merchantp prefix starts another run. TrophyDeathsquito pays 50
                        // Coins, twice the TrophyGoblin row that follows.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantp0", Item = "Coins", Amount = 50 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyDeathsquito", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Deathsquito
                    {
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantp1", Item = "Coins", Amount = 25 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyGoblin", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Goblin
                    {
                        // TrophyGoblinBrute pays 50 Coins. The shaman variant after it pays 25,
                        // half as much.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantp2", Item = "Coins", Amount = 50 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyGoblinBrute", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Goblin Brute
                    {
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantp3", Item = "Coins", Amount = 25 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyGoblinShaman", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Goblin Shaman
                    {
                        // TrophyGrowth pays 20 Coins. Unlike its neighbours, this block has no
                        // trailing label comment.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantp4", Item = "Coins", Amount = 20 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyGrowth", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    {
                        // The merchantml prefix starts the last trophy run. TrophyGjall pays 100
                        // Coins, so one Gjall trophy alone buys a Thunderstone, YmirRemains,
                        // FishingRod or HelmetYule.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantml0", Item = "Coins", Amount = 100 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyGjall", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Gjall
                    {
                        // TrophyHare pays 20 Coins, the same as TrophyHatchling and TrophyUlv.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantml1", Item = "Coins", Amount = 20 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyHare", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Hare
                    {
                        // TrophySeeker pays 50 Coins, and the brute variant in the next block pays
                        // 75. Two brute trophies (150 Coins) cover one Sparkler.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantml2", Item = "Coins", Amount = 50 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophySeeker", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Seeker
                    {
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantml3", Item = "Coins", Amount = 75 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophySeekerBrute", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Seeker Brute
                    {
                        // TrophyTick pays 30 Coins, the same as TrophyCultist. This is the last
                        // trophy row.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantml4", Item = "Coins", Amount = 30 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "TrophyTick", Amount = 1 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Tick
                    {
                        // From here the inputs are stacks rather than single trophies: 5
                        // AmberPearl for 50 Coins, 10 Coins per pearl. A player holding only 4
                        // pearls cannot craft this at all, because a recipe consumes the whole
                        // requirement or nothing. The trailing comma inside the array initializer
                        // is legal C#.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantb0", Item = "Coins", Amount = 50 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "AmberPearl", Amount = 5 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Amber Pearl for Coins
                    {
                        // 5 Ruby pays 100 Coins, 20 Coins per ruby, twice the per-unit rate of
                        // AmberPearl.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantb1", Item = "Coins", Amount = 100 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Ruby", Amount = 5 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Ruby for Coins
                    {
                        // 5 Amber pays 25 Coins, 5 Coins per piece, a quarter of the ruby rate.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantb3", Item = "Coins", Amount = 25 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Amber", Amount = 5 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Amber for Coins
                    {
                        // One SilverNecklace pays 50 Coins. No row in this method turns Coins back
                        // into a necklace, so this exchange only runs one way.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantb4", Item = "Coins", Amount = 50 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "SilverNecklace", Amount = 1 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Silver Necklace for Coins

                    //Coins for Amber Pearls
                    {
                        // Exact inverse of the AmberPearl sale: 50 Coins buy back 5 AmberPearl.
                        // Selling and then buying returns the player to the same holdings, so
                        // cycling gains nothing. Changing the Amount on one side without the other
                        // would make the loop gain or lose Coins on every cycle.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantbb0", Item = "AmberPearl", Amount = 5 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 50 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Coins for Ruby
                    {
                        // Exact inverse of the Ruby sale: 100 Coins for 5 Ruby. The round trip is
                        // neutral, as with the pearls.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantbb1", Item = "Ruby", Amount = 5 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 100 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    {
                        // Exact inverse of the Amber sale: 25 Coins for 5 Amber. This block has no
                        // leading label; its label follows it.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchantbb3", Item = "Amber", Amount = 5 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 25 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Coins for Amber
                    {
                        // Result Amount 20 means each craft yields a stack of 20 FishingBait for
                        // 10 Coins, two bait per coin. The purchase rows below all yield a single
                        // item per craft.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant9", Item = "FishingBait", Amount = 20 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 10 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Coins for Fishing Bait
                    {
                        // FishingRod costs 100 Coins, one Gjall or stone golem trophy, or five
                        // TrophyHatchling.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant10", Item = "FishingRod", Amount = 1 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 100 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Coins for Fishing Pole
                    {
                        // HelmetYule costs 100 Coins, the same as the FishingRod.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant11", Item = "HelmetYule", Amount = 1 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 100 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Coins for Yule Hat
                    {
                        // BeltStrength costs 500 Coins. At the 2-Coin boar rate that is 250
                        // TrophyBoar; at the 100-Coin golem rate it is 5 TrophySGolem.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant12", Item = "BeltStrength", Amount = 1 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 500 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Coins for Strength Belt
                    {
                        // HelmetDverger costs 500 Coins, the same as BeltStrength and Gloam.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant13", Item = "HelmetDverger", Amount = 1 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 500 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Coins for Dvergr Magehood
                    {
                        // Thunderstone costs 100 Coins. YmirRemains in the next block has the same
                        // price.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant14", Item = "Thunderstone", Amount = 1 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 100 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Coins for Thunderstone
                    {
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant15", Item = "YmirRemains", Amount = 1 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 100 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Coins for Ymir Remains
                    {
                        // Floam costs 50 Coins per unit. Gloam in the next block costs ten times
                        // as much.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant17", Item = "Floam", Amount = 1 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 50 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Coins for Floam
                    {
                        // The Name merchant170 continues the merchant run after merchant17 rather
                        // than starting a new prefix. It is still distinct from merchant17 and
                        // merchant171.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant170", Item = "Gloam", Amount = 1 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 500 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Coins for Gloam
                    {
                        // Guck, Crystal and Tar in this and the next two blocks each cost 50 Coins
                        // for a single unit.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant171", Item = "Guck", Amount = 1 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 50 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Coins for Guck
                    {
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant18", Item = "Crystal", Amount = 1 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 50 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Coins for Crystal
                    {
                        // Tar at 50 Coins ends the Coins-for-item rows. What follows uses
                        // addvrpitem and workbench recipes instead.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_merchant19", Item = "Tar", Amount = 1 };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 50 },
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }








                   // Coins for Tar

                    string goldTankard = "TankardGold";
                    // The prefab name goes in as a plain string, and mushbundle is passed by ref,
                    // so addvrpitem may reassign the caller's variable. The ItemConfig carries
                    // only Requirements: one Tankard plus 200 Coins. It sets no Amount or
                    // CraftingStation, so the result count and station come from whatever
                    // addvrpitem or the config defaults supply.
                    addvrpitem(goldTankard, ref mushbundle, new ItemConfig
                    {

                        Requirements = new[]
                           {
                        new RequirementConfig { Item = "Tankard", Amount = 1 },
                        new RequirementConfig { Item = "Coins", Amount = 200 }
                        }

                    });
                    string goldBand = "BandGold";
                    // BandGold asks for 10000 Coins and nothing else. That equals 100 TrophySGolem
                    // at 100 Coins each, or 5000 TrophyBoar at 2 each. It is by far the largest
                    // requirement in this method. It runs after the tankard call, so any
                    // reassignment of mushbundle there is what this call receives.
                    addvrpitem(goldBand, ref mushbundle, new ItemConfig
                    {

                        Requirements = new[]
                           {
                        new RequirementConfig { Item = "Coins", Amount = 10000 }
                        }

                    });
                    {
                        // A CustomItem built with a base prefab name is a clone of QueenDrop under
                        // the new prefab name Talisman. It starts with QueenDrop's item data and
                        // visuals, and only the name and description are changed below.
                        NewItem = new CustomItem("Talisman", "QueenDrop");
                        // m_name and m_description are written as plain text rather than
                        // localization tokens, so the game shows these literal strings. The edits
                        // happen before AddItem, so the registered item already carries them.
                        NewItem.ItemDrop.m_itemData.m_shared.m_name = "Talisman";
                        NewItem.ItemDrop.m_itemData.m_shared.m_description = "magic seeps from this object (create a ticket)";
                        // No recipe for Talisman is added anywhere in this method. This block
                        // makes the item exist but gives players no crafting path to it.
                        ItemManager.Instance.AddItem(NewItem);
                    }
                    //talisman
                    {
                        // BarberKit is crafted at piece_workbench from four materials. None has
                        // AmountPerLevel, so only the base cost applies: 5 Tin, 10 AmberPearl, 5
                        // DeerHide and 50 Feathers. At the pearl rate above, the pearls alone are
                        // worth 100 Coins.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_barbkit", Item = "BarberKit", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Tin", Amount = 5 },
                        new RequirementConfig { Item = "AmberPearl", Amount = 10 },
                        new RequirementConfig { Item = "DeerHide", Amount = 5 },
                        new RequirementConfig { Item = "Feathers", Amount = 50},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Barber Kit
                    {
                        // Ironpit is the only recipe here tied to the forge. It costs 10 Iron and
                        // no Coins.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_ironpit", Item = "Ironpit", Amount = 1, CraftingStation = "forge" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Iron", Amount = 10 }
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Ironpit
                    {
                        // Coins also serve as a workbench ingredient here. Unlike the station-less
                        // merchant rows, this firework needs both 50 Coins and a piece_workbench
                        // in range.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_firework", Item = "FireworksRocket_White", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 50},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Firework
                    {
                        // Sparkler costs 150 Coins at the workbench, three times the firework in
                        // the previous block.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_sparkler", Item = "Sparkler", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "Coins", Amount = 150},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Sparkler
                    {
                        // All hat rows share 6 DeerHide with AmountPerLevel 2 and differ in the
                        // second ingredient. In Valheim a requirement costs Amount for the first
                        // craft and AmountPerLevel times (level minus 1) for an upgrade. This hat
                        // takes 6 DeerHide and 2 Raspberry to make, 2 and 2 to reach level 2, and
                        // 4 and 4 to reach level 3.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_hat5", Item = "HelmetHat5", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 6, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Raspberry", Amount = 2, AmountPerLevel = 2},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Scrub 
                    {
                        // Same 6-plus-2 pattern as the previous hat, with Mums as the second
                        // ingredient at 2 for the first craft and 2 per upgrade step.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_hat10", Item = "HelmetHat10", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 6, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Mums", Amount = 2, AmountPerLevel = 2},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Flower
                    {
                        // HelmetHat1 follows the same cost pattern, with Blueberries as the second
                        // ingredient.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_hat1", Item = "HelmetHat1", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 6, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Blueberries", Amount = 2, AmountPerLevel = 2},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Blueberries
                    {
                        // HelmetHat6 follows the same cost pattern, with Dandelion as the second
                        // ingredient.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_hat6", Item = "HelmetHat6", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 6, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Dandelion", Amount = 2, AmountPerLevel = 2},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Dandelion
                    {
                        // HelmetHat2 follows the same cost pattern, with Pukeberries as the second
                        // ingredient.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_hat2", Item = "HelmetHat2", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 6, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Pukeberries", Amount = 2, AmountPerLevel = 2},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Pukeberries
                    {
                        // HelmetHat7 follows the same cost pattern, with Bloodbag as the second
                        // ingredient. This is the last hat whose second ingredient costs 2 and
                        // scales by 2.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_hat7", Item = "HelmetHat7", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 6, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Bloodbag", Amount = 2, AmountPerLevel = 2},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Rotten blood
                    {
                        // From this hat on, the second ingredient costs 1 with AmountPerLevel 1. A
                        // WolfPelt is spent on the first craft, 1 more on the upgrade to level 2,
                        // and 2 on the upgrade to level 3. DeerHide keeps its 6-plus-2 cost.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_hat3", Item = "HelmetHat3", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 6, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "WolfPelt", Amount = 1, AmountPerLevel = 1},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Sage Hat
                    {
                        // HelmetHat8 uses the same WolfPelt and DeerHide amounts as HelmetHat3.
                        // Only the result prefab and Name differ.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_hat8", Item = "HelmetHat8", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 6, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "WolfPelt", Amount = 1, AmountPerLevel = 1},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Black Rick Hat
                    {
                        // BlackMetalScrap at 1 base and 1 per level: 1 to craft, 1 to reach level
                        // 2, 2 to reach level 3.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_hat4", Item = "HelmetHat4", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 6, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "BlackMetalScrap", Amount = 1, AmountPerLevel = 1},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Black Hat
                    {
                        // Bilebag at 1 base and 1 per level closes the hat rows. Upgrading to
                        // level 3 costs 4 DeerHide and 2 Bilebag.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_hat9", Item = "HelmetHat9", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 6, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Bilebag", Amount = 1, AmountPerLevel = 1},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Toptop Hat


                    {
                        // Tunic rows raise the DeerHide base to 8 and keep AmountPerLevel 2. In
                        // the two-ingredient rows the second ingredient costs 5 and scales by 5
                        // per level. Crafting ArmorTunic1 takes 8 DeerHide and 5 Blueberries;
                        // upgrading it to level 2 takes 2 DeerHide and 5 Blueberries, and to level
                        // 3 takes 4 and 10.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_tunic1", Item = "ArmorTunic1", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Blueberries", Amount = 5, AmountPerLevel = 5},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Scrub 
                    {
                        // Same 8/2 and 5/5 pattern, with LeatherScraps as the second ingredient.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_tunic10", Item = "ArmorTunic10", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "LeatherScraps", Amount = 5, AmountPerLevel = 5},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Flower
                    {
                        // Same pattern with Raspberry. At level 3 this upgrade costs 4 DeerHide
                        // and 10 Raspberry.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_tunic4", Item = "ArmorTunic4", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Raspberry", Amount = 5, AmountPerLevel = 5},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Blueberries
                    {
                        // Same pattern with Dandelion. This is the last two-ingredient tunic row.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_tunic7", Item = "ArmorTunic7", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Dandelion", Amount = 5, AmountPerLevel = 5},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Dandelion
                    {
                        // Three-ingredient rows keep a base of 5 for the berry or flower but drop
                        // its per-level cost to 1, and add 5 Chitin at 1 per level. A level 2
                        // upgrade of ArmorTunic2 costs 2 DeerHide, 1 Blueberries and 1 Chitin.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_tunic2", Item = "ArmorTunic2", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Blueberries", Amount = 5, AmountPerLevel = 1},
                        new RequirementConfig { Item = "Chitin", Amount = 5, AmountPerLevel = 1}
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Yaggluth
                    {
                        // Same three-ingredient shape as the previous row, with Raspberry in place
                        // of Blueberries. The Chitin costs are unchanged.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_tunic5", Item = "ArmorTunic5", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Raspberry", Amount = 5, AmountPerLevel = 1},
                        new RequirementConfig { Item = "Chitin", Amount = 5, AmountPerLevel = 1}
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Heimdallwall
                    {
                        // Same three-ingredient shape, with Dandelion alongside 5 Chitin.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_tunic8", Item = "ArmorTunic8", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Dandelion", Amount = 5, AmountPerLevel = 1},
                        new RequirementConfig { Item = "Chitin", Amount = 5, AmountPerLevel = 1}
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Brandmoon
                    {
                        // Silver rows swap Chitin for Silver at a base of 2 and 1 per level.
                        // Crafting ArmorTunic3 takes 8 DeerHide, 5 Blueberries and 2 Silver;
                        // reaching level 3 takes 4 DeerHide, 2 Blueberries and 2 Silver.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_tunic3", Item = "ArmorTunic3", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Blueberries", Amount = 5, AmountPerLevel = 1},
                        new RequirementConfig { Item = "Silver", Amount = 2, AmountPerLevel = 1}
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Stalager
                    {
                        // Same Silver shape, with Raspberry as the second ingredient.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_tunic6", Item = "ArmorTunic6", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Raspberry", Amount = 5, AmountPerLevel = 1},
                        new RequirementConfig { Item = "Silver", Amount = 2, AmountPerLevel = 1}
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Wallwoot
                    {
                        // Same Silver shape, with Dandelion. This is the last tunic row.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_tunic9", Item = "ArmorTunic9", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Dandelion", Amount = 5, AmountPerLevel = 1},
                        new RequirementConfig { Item = "Silver", Amount = 2, AmountPerLevel = 1}
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Markofin

                    {
                        // Dress rows mirror the tunic rows item for item. For every N from 1 to
                        // 10, ArmorDressN has the same ingredients and amounts as ArmorTunicN;
                        // only the result prefab and the Name prefix differ. A cost change to one
                        // garment leaves its counterpart unchanged unless both rows are edited.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_dress1", Item = "ArmorDress1", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Blueberries", Amount = 5, AmountPerLevel = 5},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Scrub 
                    {
                        // Mirrors the ArmorTunic10 row: 8 DeerHide at 2 per level and 5
                        // LeatherScraps at 5 per level.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_dress10", Item = "ArmorDress10", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "LeatherScraps", Amount = 5, AmountPerLevel = 5},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Flower
                    {
                        // Mirrors ArmorTunic4: Raspberry at 5 base and 5 per level alongside the
                        // DeerHide.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_dress4", Item = "ArmorDress4", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Raspberry", Amount = 5, AmountPerLevel = 5},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Blueberries
                    {
                        // Mirrors ArmorTunic7, with Dandelion at 5 and 5 per level. This is the
                        // last two-ingredient dress row.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_dress7", Item = "ArmorDress7", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Dandelion", Amount = 5, AmountPerLevel = 5},
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Dandelion
                    {
                        // Mirrors ArmorTunic2: 5 Blueberries and 5 Chitin, each at 1 per level, on
                        // top of 8 DeerHide.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_dress2", Item = "ArmorDress2", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Blueberries", Amount = 5, AmountPerLevel = 1},
                        new RequirementConfig { Item = "Chitin", Amount = 5, AmountPerLevel = 1}
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Bjelland
                    {
                        // Mirrors ArmorTunic5, with Raspberry in place of Blueberries in the
                        // Chitin shape.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_dress5", Item = "ArmorDress5", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Raspberry", Amount = 5, AmountPerLevel = 1},
                        new RequirementConfig { Item = "Chitin", Amount = 5, AmountPerLevel = 1}
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Gaukur
                    {
                        // Mirrors ArmorTunic8, with Dandelion in the Chitin shape.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_dress8", Item = "ArmorDress8", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Dandelion", Amount = 5, AmountPerLevel = 1},
                        new RequirementConfig { Item = "Chitin", Amount = 5, AmountPerLevel = 1}
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Lilja
                    {
                        // Mirrors ArmorTunic3: 2 Silver at 1 per level with 5 Blueberries.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_dress3", Item = "ArmorDress3", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Blueberries", Amount = 5, AmountPerLevel = 1},
                        new RequirementConfig { Item = "Silver", Amount = 2, AmountPerLevel = 1}
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Sidsel
                    {
                        // Mirrors ArmorTunic6: Silver with Raspberry.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_dress6", Item = "ArmorDress6", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Raspberry", Amount = 5, AmountPerLevel = 1},
                        new RequirementConfig { Item = "Silver", Amount = 2, AmountPerLevel = 1}
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Drifa
                    {
                        // Mirrors ArmorTunic9 and is the last block inside the try. A throw here
                        // still leaves every earlier recipe registered.
                        var recipeConfig = new RecipeConfig { Name = "renrozo_dress9", Item = "ArmorDress9", Amount = 1, CraftingStation = "piece_workbench" };
                        recipeConfig.Requirements = new[] {
                        new RequirementConfig { Item = "DeerHide", Amount = 8, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Dandelion", Amount = 5, AmountPerLevel = 1},
                        new RequirementConfig { Item = "Silver", Amount = 2, AmountPerLevel = 1}
                        };
                        NewRecipe = new CustomRecipe(recipeConfig);
                        ItemManager.Instance.AddRecipe(NewRecipe);
                    }
                    //Dagfinnsdatter
                }
                catch (Exception e)
                {
                    // Logs a fixed marker first, so the failure can be found by its text, then
                    // logs the exception itself. The exception is not rethrown, so the event
                    // invocation that called this handler continues.
                    ZLog.LogError("error AddMerchantItems");
                    ZLog.LogError(e);
                }
                finally
                {
                    // Unsubscribing in finally happens on success and failure alike. A failed run
                    // is not retried the next time the event is raised, and a completed run cannot
                    // add its recipes a second time through this subscription. Removing a delegate
                    // that is no longer subscribed leaves a C# event unchanged.
                    PrefabManager.OnVanillaPrefabsAvailable -= AddMerchantItems;
                }
            }
    }
}
